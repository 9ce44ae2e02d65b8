/*
 * Bundles a statement's summary rows and detail rows in two lists; it has no table mapping.
 */
using System.Collections.Generic;

namespace DorsaTia.Model
{
    public class EventStatementModel
    {
        public EventStatementModel()
        {
        }

        public List<EventStatementSummaryModel> summary { get; set; }
        public List<EventStatementDetailModel> details { get; set; }
    }
}

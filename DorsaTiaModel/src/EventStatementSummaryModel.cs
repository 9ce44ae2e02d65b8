/*
 * Maps one summary row of an event statement: kind, done flag, count and amount, keyed by a
 * ';'-separated uniquekey.
 */
using SQLite;
using System;
using System.Linq;
using Xamarin.Forms;

namespace DorsaTia.Model
{
    [Table("EventStatementSummary")]
    public class EventStatementSummaryModel
    {
        public EventStatementSummaryModel()
        {
        }

        [PrimaryKey]
        public string uniquekey { get; set; }
        public int? eventi_id { get; set; }
        public string kind { get; set; }
        public int? kind_id { get; set; }
        public bool? done { get; set; }
        public int? count { get; set; }
        public decimal? amount { get; set; }

        /// <summary>
        /// Same sign-based color rule as the statement detail rows.
        /// </summary>
        [Ignore]
        public Color TextColor { get => ((this.amount.HasValue && this.amount.Value < 0) ? Color.FromHex("cc0000") : Color.FromHex("#337ab7")); }


        /// <summary>
        /// Splits uniquekey on ';' and tests the last part. "12;3;0" ends in 0 and gives
        /// "Lançamentos Realizados"; any other ending, such as "12;3;1", gives "Lançamentos
        /// Futuros".
        /// </summary>
        [Ignore]
        public string StatementType
        {
            get
            {
                return (this.uniquekey.Split(';').LastOrDefault().Equals("0") ? "Lançamentos Realizados" : "Lançamentos Futuros");
            }
        }
    }
}

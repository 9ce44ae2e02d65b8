/*
 * Maps one line of an event's financial statement: kind, release and balance dates, amount and
 * cumulative_amount, description, and an optional registration link.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using Xamarin.Forms;

namespace DorsaTia.Model
{
    [Table("EventStatementDetail")]
    public class EventStatementDetailModel
    {
        public EventStatementDetailModel()
        {
        }

        [PrimaryKey]
        public int id { get; set; }
        public int? event_id { get; set; }
        public string kind { get; set; }
        public int? kind_id { get; set; }
        public DateTime? release_date { get; set; }
        public DateTime? balance_date { get; set; }
        public decimal? amount { get; set; }
        public decimal? cumulative_amount { get; set; }
        public string description { get; set; }
        public int? registration_id { get; set; }
        public string observation { get; set; }
        public bool? done { get; set; }

        /// <summary>
        /// A negative amount picks one color; a zero, positive or null amount picks the other, so a
        /// missing amount shows like a non-negative one.
        /// </summary>
        [Ignore]
        public Color TextColor { get => ((this.amount.HasValue && this.amount.Value < 0) ? Color.FromHex("cc0000") : Color.FromHex("#337ab7")); }
    }
}

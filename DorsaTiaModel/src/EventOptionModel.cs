/*
 * Maps a registration option of an event: name, active flag and nullable total and confirmed
 * counts, linked by EventId into EventDetailModel.options.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorsaTia.Model
{
    [Table("EventOption")]
    public class EventOptionModel
    {
        public EventOptionModel()
        {
        }

        [PrimaryKey]
        public int id { get; set; }

        [ForeignKey(typeof(EventDetailModel))]
        public int EventId { get; set; }

        public string name { get; set; }
        public bool active { get; set; }
        public int? registration_total_count { get; set; }
        public int? registration_confirmed_count { get; set; }

        /// <summary>
        /// Navigation back to the owning event detail.
        /// </summary>
        [ManyToOne]
        public EventDetailModel Event { get; set; }
    }
}

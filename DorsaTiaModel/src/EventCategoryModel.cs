/*
 * Maps a registration category of an event, with its active flag and nullable total and confirmed
 * registration counts; EventId links it into EventDetailModel.categories.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorsaTia.Model
{
    [Table("EventCategory")]
    public class EventCategoryModel
    {
        public EventCategoryModel()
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
        /// Navigation back to the owning event row.
        /// </summary>
        [ManyToOne]
        public EventModel Event { get; set; }
    }
}

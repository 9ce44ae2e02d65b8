/*
 * Maps one activity row in the EventActivity table, keyed by id. It has foreign keys to both an
 * event detail and a registration, so the extension's ManyToOne properties can load either parent.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorsaTia.Model
{
    [Table("EventActivity")]
    public class EventActivityModel
    {
        public EventActivityModel()
        {
        }

        [PrimaryKey]
        public int id { get; set; }

        [ForeignKey(typeof(EventDetailModel))]
        public int EventId { get; set; }

        [ForeignKey(typeof(EventRegistrationModel))]
        public int RegistrationId { get; set; }
        public string name { get; set; }
        public bool active { get; set; }
        public int? registration_total_count { get; set; }
        public int? registration_confirmed_count { get; set; }
        public bool? extra { get; set; }

        [ManyToOne]
        public EventDetailModel Event { get; set; }

        [ManyToOne]
        public EventRegistrationModel Registration { get; set; }

        /// <summary>
        /// String conversion yields the activity name, or null when none is set.
        /// </summary>
        public override string ToString()
        {
            return this.name;
        }
    }

}

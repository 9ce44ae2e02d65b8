/*
 * Maps one activity of a registration. The string uniquekey is the key, so id may repeat across
 * rows, and registration_id links the row into EventRegistrationModel.activities.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorsaTia.Model
{
    [Table("EventRegistrationActivity")]
    public class EventRegistrationActivityModel
    {
        public EventRegistrationActivityModel()
        {
        }

        [PrimaryKey]
        public string uniquekey { get; set; }
        public int id { get; set; }

        [ForeignKey(typeof(EventRegistrationModel))]
        public int registration_id { get; set; }

        public string name { get; set; }
        public bool? participation { get; set; }

        [ManyToOne]
        public EventRegistrationModel Registration { get; set; }
    }
}

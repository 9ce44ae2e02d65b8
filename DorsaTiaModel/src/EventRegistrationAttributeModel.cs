/*
 * Holds one custom field value of a registration, in value and native_value. The string uniquekey
 * is the key, so id may repeat, and registration_id links the row into
 * EventRegistrationModel.attributes.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorsaTia.Model
{
    [Table("EventRegistrationAttribute")]
    public class EventRegistrationAttributeModel
    {
        public EventRegistrationAttributeModel()
        {
        }

        [PrimaryKey]
        public string uniquekey { get; set; }
        public int id { get; set; }

        [ForeignKey(typeof(EventRegistrationModel))]
        public int registration_id { get; set; }

        public string alternate_id { get; set; }
        public string value { get; set; }
        public string native_value { get; set; }

        [ManyToOne]
        public EventRegistrationModel Registration { get; set; }
    }
}

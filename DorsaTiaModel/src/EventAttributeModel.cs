/*
 * Describes one custom field defined for an event: its label, data type and size, input control
 * and dimensions, lov text, and visible and required flags.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorsaTia.Model
{
    [Table("EventAttributes")]
    public class EventAttributeModel
    {
        public EventAttributeModel()
        {
        }

        [PrimaryKey]
        public int id { get; set; }

        /// <summary>
        /// Ties the field to its event; EventDetailModel.attributes finds its children through this
        /// column.
        /// </summary>
        [ForeignKey(typeof(EventDetailModel))]
        public int EventId { get; set; }

        public string alternate_id { get; set; }
        public string display_label { get; set; }
        public string datatype { get; set; }
        public int? datasize { get; set; }
        public string control { get; set; }
        public int? control_width { get; set; }
        public int? control_height { get; set; }
        public string lov { get; set; }
        public bool visible { get; set; }
        public bool required { get; set; }

        [ManyToOne]
        public EventDetailModel Event { get; set; }
    }
}

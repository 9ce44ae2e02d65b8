/*
 * Extends EventModel onto the same Event table and adds the four child collections of an event:
 * categories, options, activities and attributes. Each list is tied to the parent by the child's
 * EventId foreign key. The cascade flags make the extension's WithChildren calls read and insert
 * the children together with the event, and a recursive delete removes them with it.
 */
using DorsaTia.Model.Enum;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;

namespace DorsaTia.Model
{
    [Table("Event")]
    public class EventDetailModel : EventModel
    {
        public EventDetailModel()
        {
        }

        [OneToMany(CascadeOperations = CascadeOperation.CascadeRead
                                        | CascadeOperation.CascadeInsert 
                                        | CascadeOperation.CascadeDelete)]
        public List<EventCategoryModel> categories { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.CascadeRead
                                        | CascadeOperation.CascadeInsert 
                                        | CascadeOperation.CascadeDelete)]
        public List<EventOptionModel> options { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.CascadeRead
                                        | CascadeOperation.CascadeInsert
                                        | CascadeOperation.CascadeDelete)]
        public List<EventActivityModel> activities { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.CascadeRead
                                        | CascadeOperation.CascadeInsert 
                                        | CascadeOperation.CascadeDelete)]
        public List<EventAttributeModel> attributes { get; set; }
    }
}

/*
 * Records one participation mark for a registration activity, with its time and sync state.
 * unique_key is both the key and the foreign key to the activity, so each activity has at most one
 * history row.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace DorsaTia.Model
{
    [Table("EventParticipationHistory")]
    public class EventParticipationHistoryModel
    {
        public EventParticipationHistoryModel()
        {
        }

        [PrimaryKey, ForeignKey(typeof(EventRegistrationActivityModel))]
        public string unique_key { get; set; }

        public bool participation { get; set; }
        public DateTime date_time { get; set; }
        public bool synchronized { get; set; }

        public string name { get; set; }

        /// <summary>
        /// Shows date_time as dd/MM/yyyy HH:mm:ss, then a label chosen by synchronized.
        /// </summary>
        public string ParticipationDetail
        {
            get
            {
                return $"Data: {this.date_time:dd/MM/yyyy HH:mm:ss} - {((this.synchronized) ? "Sincronizado" : "Não sincronizado")}";
            }
        }

        [OneToOne]
        public EventRegistrationActivityModel RegistrationActivity { get; set; }
    }
}

/*
 * Maps an event row: schedule, place, capacity, registration counts and funds. Members marked
 * Ignore are kept out of the table, and EventDetailModel reuses the same table to add the child
 * lists.
 */
using DorsaTia.Model.Enum;
using SQLite;
using System;
using System.Collections.Generic;

namespace DorsaTia.Model
{
    [Table("Event")]
    public class EventModel
    {
        public EventModel() {
        }

        [PrimaryKey]
        public int id { get; set; }
        public int account_id { get; set; }
        public string token { get; set; }
        public string name { get; set; }
        public string venue { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? end_date { get; set; }
        public int? max_registrations { get; set; }
        public string sub_domain { get; set; }
        public string website { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string realization_date { get; set; }
        public int? registration_confirmed_count { get; set; }
        public int? registration_free_count { get; set; }
        public int? registration_canceled_count { get; set; }

        /// <summary>
        /// Confirmed count scaled by 1000, so 3 yields 3000; a null count stays null.
        /// </summary>
        public int? registration_confirmed_count2 {
            get {
                return this.registration_confirmed_count * 1000;
            }
        }

        public int? registration_pending_count { get; set; }
        public int? registration_total_count { get; set; }

        public string city_full { get; set; }
        public string venue_full { get; set; }

        public decimal? founds_available { get; set; }
        public decimal? founds_future { get; set; }

        public EOccurrence occurrence_flag { get; set; }

        /// <summary>
        /// The two url properties are held in memory only, not stored.
        /// </summary>
        [Ignore]
        public string url_details { get; set; }

        [Ignore]
        public string url_registrations { get; set; }

        /// <summary>
        /// Whole days from today to start_date, never below zero. TimeSpan.Days truncates, so an
        /// event starting later today gives 0, and one starting two days ahead at noon gives 2. A
        /// null or past start_date gives 0.
        /// </summary>
        [Ignore]
        public int DiasRestantes
        {
            get {
                int diasRestantes = 0;
                if (start_date != null && (start_date.Value - DateTime.Today).Days > 0) {
                    diasRestantes = (start_date.Value - DateTime.Today).Days;
                }

                return diasRestantes;
            }
        }

        /// <summary>
        /// Seats left: max_registrations minus the confirmed count, with null read as 0 and the
        /// result held at 0 or above. Example: 100 and 30 give 70; 100 and 120 give 0; a null
        /// maximum gives 0.
        /// </summary>
        [Ignore]
        public int AvailableTickets {
            get
            {
                return (max_registrations.GetValueOrDefault() > registration_confirmed_count.GetValueOrDefault())
                                            ? (max_registrations.GetValueOrDefault() - registration_confirmed_count.GetValueOrDefault()) 
                                            : 0;
            }
        }

        public override string ToString()
        {
            return this.name;
        }
    }
}

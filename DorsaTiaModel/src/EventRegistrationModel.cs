/*
 * Maps one registration of an event: the attendee's personal data, chosen category, option and
 * payment method, status and participation, and the base price. Its activities, custom attribute
 * values and billing record hang off it and are read, inserted and deleted with it through the
 * extension's cascades. Several Ignore-marked members derive display values from status_id and id;
 * they and SecondaryParticipation are kept out of the table. event_id is a plain column, not
 * declared as a foreign key.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DorsaTia.Model
{
    [Table("EventRegistration")]
    public class EventRegistrationModel
    {
        public EventRegistrationModel()
        {
        }

        [PrimaryKey]
        public int id { get; set; }

        public int event_id { get; set; }
        public string locator { get; set; }
        public DateTime? registration_time { get; set; }
        public string status_name { get; set; }
        public string status_id { get; set; }
        public DateTime? status_time { get; set; }
        public DateTime? confirmation_time { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string company { get; set; }
        public string title { get; set; }
        public string label_name { get; set; }
        public string cpf { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string phone { get; set; }
        public string mobile { get; set; }
        public int? age { get; set; }
        public string gender { get; set; }
        public string category_name { get; set; }
        public int? category_id { get; set; }
        public string option_name { get; set; }
        public int? option_id { get; set; }
        public int? main_activity_id { get; set; }
        public string source { get; set; }

        public string payment_method_name { get; set; }
        public int? payment_method_id { get; set; }
        public string additional_status { get; set; }
        public bool? participation { get; set; }
        public decimal? base_price { get; set; }

        public int? master_registration_id { get; set; }

        /// <summary>
        /// Children are matched by their registration_id foreign key.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.CascadeRead
                                        | CascadeOperation.CascadeInsert
                                        | CascadeOperation.CascadeDelete)]
        public List<EventRegistrationActivityModel> activities { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.CascadeRead
                                        | CascadeOperation.CascadeInsert
                                        | CascadeOperation.CascadeDelete)]
        public List<EventRegistrationAttributeModel> attributes { get; set; }

        [OneToOne(CascadeOperations = CascadeOperation.CascadeRead
                                        | CascadeOperation.CascadeInsert
                                        | CascadeOperation.CascadeDelete)]
        public EventRegistrationBillingInformationModel billing_information { get; set; }

        /// <summary>
        /// id padded to at least five digits, then locator: id 42 with locator AB gives 00042AB, id
        /// 123456 gives 123456AB, and a null locator adds nothing.
        /// </summary>
        [Ignore]
        public string RegistrationCode { get => $"{this.id:D5}{this.locator}"; }
        [Ignore]
        public string StatusDescription {
            get {
                switch (status_id)
                {
                    case "P":
                    case "I":
                        return "Confirmado";
                    case "C":
                        return "Cancelado";
                    default:
                        return "Pendente";
                }
            }
        }

        [Ignore]
        public bool IsConfirmed {
            get {
                return (status_id == "P" || status_id == "I" );
            }
        }

        /// <summary>
        /// Text color per status, using the same three branches as StatusDescription: P or I, C,
        /// and everything else.
        /// </summary>
        [Ignore]
        public Color StatusTextColor
        {
            get
            {
                switch (status_id) {
                    case "P":
                    case "I":
                        return Color.FromHex("#41CC43");
                    case "C":
                        return Color.FromHex("#FFFFFF");
                    default:
                        return Color.FromHex("#CA3415");
                }
            }
        }

        [Ignore]
        public Color StatusBgColor
        {
            get
            {
                switch (status_id)
                {
                    case "P":
                    case "I":
                        return Color.FromHex("#FFF");
                    case "C":
                        return Color.FromHex("#CA3415");
                    default:
                        return Color.FromHex("#FFF");
                }
            }
        }

        /// <summary>
        /// Settable participation flag kept in memory only, separate from the stored participation
        /// column.
        /// </summary>
        [Ignore]
        public bool? SecondaryParticipation { get; set; }
    }
}

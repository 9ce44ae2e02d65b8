/*
 * Holds the billing record of one registration: due and paid dates and amounts, amount parts,
 * conciliation status, and the payer's identity, address, phone and email. The string uniquekey is
 * the key. registration_id is the foreign key that EventRegistrationModel.billing_information
 * follows, so the record is read, inserted and deleted along with its registration. event_id is a
 * plain column with no relation attached.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace DorsaTia.Model
{
    [Table("EventRegistrationBillingInformation")]
    public class EventRegistrationBillingInformationModel
    {
        public EventRegistrationBillingInformationModel()
        {
        }

        [PrimaryKey]
        public string uniquekey { get; set; }

        [ForeignKey(typeof(EventRegistrationModel))]
        public int registration_id { get; set; }
        public int event_id { get; set; }
        /// <summary>
        /// All dates and amounts are nullable, so an unset value stays null rather than a default
        /// of zero or MinValue.
        /// </summary>
        public DateTime? due_date { get; set; }
        public decimal? due_amount { get; set; }
        public DateTime? paid_date { get; set; }
        public decimal? paid_amount { get; set; }
        public string billing_number { get; set; }
        public string billing_description { get; set; }
        public decimal? tax_amount { get; set; }
        public decimal? discount_amount { get; set; }
        public decimal? base_amount { get; set; }
        public decimal? interest_amount { get; set; }
        public string conciliation_status { get; set; }
        public string payer_name { get; set; }
        public string payer_incriprion { get; set; }
        /// <summary>
        /// The payer address is stored split into separate text parts.
        /// </summary>
        public string payer_address_street { get; set; }
        public string payer_address_number { get; set; }
        public string payer_address_complement { get; set; }
        public string payer_address_district { get; set; }
        public string payer_address_city { get; set; }
        public string payer_address_state { get; set; }
        public string payer_address_zipcode { get; set; }
        public string payer_state_inscription { get; set; }
        public string payer_phone_areacode { get; set; }
        public string payer_phone_number { get; set; }
        public string payer_email { get; set; }

        [ManyToOne]
        public EventRegistrationModel Registration { get; set; }
    }
}

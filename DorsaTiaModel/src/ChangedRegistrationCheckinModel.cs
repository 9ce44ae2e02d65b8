/*
 * Pairs a registration id and name with a participation flag; no table mapping or logic.
 */
namespace DorsaTia.Model
{
    public class ChangedRegistrationCheckinModel
    {
        public ChangedRegistrationCheckinModel()
        {
        }

        public int id { get; set; }
        public string name { get; set; }
        public bool participation { get; set; }
    }
}

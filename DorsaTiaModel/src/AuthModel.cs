/*
 * Carries an authentication result: token and account number, plus a numeric code and message.
 */
namespace DorsaTia.Model
{
    public class AuthModel
    {
        public AuthModel()
        {
        }

        public string token { get; set; }
        public int account { get; set; }

        public int code { get; set; }
        public string message { get; set; }
    }
}

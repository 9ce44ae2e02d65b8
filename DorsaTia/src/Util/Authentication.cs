/*
 * Builds a JWT-shaped access token from a user name and password, signed with HMAC-SHA256 through
 * BouncyCastle. The password enters the payload only as a keyed hash, and the header and payload
 * travel as Base64 text joined by dots.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using System;
using System.Text;

namespace DorsaTia.Util
{
	public class Authentication
	{
		//THESE MUST BE EQUAL TO THE BACK END
		const string PRIVATE_KEY = "{PRIVATE_KEY_PLACEHOLDER}";
		const string PASSWORD_SECRET = "{PASSWORD_SECRET_PLACEHOLDER}"; 
		const string JWT_HEADER = "{\"alg\": \"HS256\", \"typ\": \"JWT\"}";
		const string JWT_PAYLOAD = "\"user\":\"{0}\", \"pwd\":\"{1}\"";
		
		public Authentication()
		{
		}

		public string GetAccessToken(string userName, string pwd) { 
			var result = "{0}.{1}.{2}";
			// HMAC-SHA256 keyed by the Base64 of PASSWORD_SECRET, computed over the Base64 of pwd;
			// for example, pwd "ab" enters as "YWI=".
			var secret = ToSha256(EncodeTo64(pwd), EncodeTo64(PASSWORD_SECRET));
			var header = JWT_HEADER;
			// The braces are added outside string.Format because literal braces inside the format
			// string would be read as format items.
			var payload = "{" + string.Format(JWT_PAYLOAD, userName, secret) + "}";
			return string.Format(result, EncodeTo64(header), EncodeTo64(payload), ToSha256(EncodeTo64(header) + "." + EncodeTo64(payload), PRIVATE_KEY));
		}

		public string DecodeFrom64(string encodedData)
		{
			byte[] encodedDataAsBytes
				= System.Convert.FromBase64String(encodedData);
			string returnValue =
			   ASCIIEncoding.UTF8.GetString(encodedDataAsBytes, 0, encodedDataAsBytes.Length);
			return returnValue;
		}

		public string EncodeTo64(string encodedData)
		{
			byte[] encodedDataAsBytes = Encoding.UTF8.GetBytes(encodedData);
			string returnValue = Convert.ToBase64String(encodedDataAsBytes);
			return returnValue;
		}

		/// <summary>
		/// value is the message and secret is the key; the 32-byte MAC comes back as 44 Base64
		/// characters.
		/// </summary>
		public string ToSha256(string value, string secret) {
			var keyByte = UTF8Encoding.UTF8.GetBytes(secret);
			var valueByte = UTF8Encoding.UTF8.GetBytes(value);
            var hmacsha256 = new HMac(new Sha256Digest());
			hmacsha256.Init(new KeyParameter(keyByte));
			var outputBytes = new Byte[hmacsha256.GetMacSize()];
			hmacsha256.BlockUpdate(valueByte, 0, valueByte.Length);
			hmacsha256.DoFinal(outputBytes, 0);
			return Convert.ToBase64String(outputBytes);
		}

	}
}

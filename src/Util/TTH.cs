using System.Security.Cryptography;

namespace QUARATRO.Util
{
	/// <summary>
	/// This functions creates the TTH needed in ADC Protocol
	/// </summary>
	class TTH
	{

		// Generates a TTH from the data
		public static byte[] GetTH(string data) {
			QUARATRO.TTH.Tiger hasher = new QUARATRO.TTH.Tiger();
			
			hasher.Initialize();
			
			// The string is hashed as UTF-8 bytes, so the same text always gives the same hash.
			byte[] hash = hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(data));

			return hash;
		}

		// Generates a TTH from the data
		public static byte[] GetTH(byte[] data) {
			QUARATRO.TTH.Tiger hasher = new QUARATRO.TTH.Tiger();
			
			hasher.Initialize();
			
			byte[] hash = hasher.ComputeHash(data); 

			return hash;
		}

		// Returns a TTH string
		public static string GetTHString(string data) {
			byte [] thbin = null;
			QUARATRO.TTH.Tiger hasher = new QUARATRO.TTH.Tiger();

			hasher.Initialize();

			thbin = hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(data));

			// The result is the Base32 text of the hash, the same form stored in the settings.
			return Util.Base32.Encode(thbin);
		}

		// converts a byte[] to a TTH string
		public static string GetTHString(byte[] data) {
			byte [] thbin = null;
			QUARATRO.TTH.Tiger hasher = new QUARATRO.TTH.Tiger();

			hasher.Initialize();
			
			thbin = hasher.ComputeHash(data);

			return Util.Base32.Encode(thbin);
		}

		// Returns a private ID
		public static byte[] CreateNewPID() {
			// The private ID is the hash of 32 fresh random bytes, so each call yields a new,
			// unrelated ID.
			byte[] seed = new byte[32];
			using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) {
				rng.GetBytes(seed);
			}
			byte[] pid = TTH.GetTH(seed);
			
			// Save it as settings
			QUARATRO.Settings.Setting.set(QUARATRO.Settings.Setting.SETTINGS.ADVANCED, "ADC Private ID", Util.Base32.Encode(pid));
			return pid;
		}

		// Creates a clientID if no private ID exists, the clientID is the tiger hash of the users private ID
		public static void CreateNewCID() {
			// Both IDs are created only when no private ID is stored. An existing private ID
			// leaves the client ID untouched.
			if (QUARATRO.Settings.Setting.get(QUARATRO.Settings.Setting.SETTINGS.ADVANCED, "ADC Private ID").Length == 0) {
				byte[] pid = CreateNewPID();
				
				// Save the client ID
				QUARATRO.Settings.Setting.set(QUARATRO.Settings.Setting.SETTINGS.ADVANCED, "ADC Client ID", TTH.Base32ToString(TTH.GetTH(pid)));
			}
		}

		public static string Base32ToString(byte[] inarray) {
			return QUARATRO.Util.Base32.Encode(inarray);
		}
	}
}

/*
 * Checks the add-in's license with a remote server over TLS on port 443 and reports the outcome to
 * the owning ThisAddIn. The constructor builds a machine identifier from network card addresses
 * and disk serial numbers. CheckLicense sends that identifier with either the license key or a
 * trial request, reads back a small binary reply, and stores days left, the client limit and the
 * active client count. The server certificate is accepted only when its raw data matches an
 * embedded value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using System.Management;
using System.Runtime.CompilerServices;

namespace OutlookContactsParser
{
	public partial class LicenseChecker
	{
		ThisAddIn _parent;
		string _serverAddress;
		string hardwareId;

		public int Days_Left { get; private set; }
		public int Max_Clients { get; private set; }
		public int Active_Clients { get; private set; }

		/// <summary>
		/// True when the server reported days remaining but zero active clients. After a reset or a
		/// failed check it is false, because TimeExpired is then true.
		/// </summary>
		public bool MaxClientsExceeded
		{
			get 
			{
				return Active_Clients == 0 && !TimeExpired;
			}
		}

		public bool TimeExpired
		{
			get
			{
				return Days_Left == 0;
			}
		}

		public LicenseChecker(ThisAddIn parent , string serverAddress)
		{
			_parent = parent;
			_serverAddress = serverAddress;
			// The identifier is computed once here, so hardware changes after construction are not
			// picked up.
			hardwareId = GenerateHardwareHash();
			Days_Left = Max_Clients = Active_Clients = 0;
		}

        /// <summary>
        /// Accepts the server only when its certificate's raw data, as a hex string, equals the
        /// embedded text after each digit is shifted up by three modulo ten (8 becomes 1, letters
        /// stay unchanged). NoOptimization stops the JIT from optimizing this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization)]
		public bool CheckServerSert(Object sender, X509Certificate certificate,
			X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			char[] t = "07597954075978F779767760E447D39D6D5AB9077D73769A531553F47D7878727277075854087B0776737022717380792922087F077D73702271757C73294240403638087F077D73702271747C731D3F403B3F440888077F737022717A7C7523323136403F3341088F078D73702271707C833C3630323E40329E3D38363C404742413E363B9E49420899079773769A531553F47D7876788380404247473F49411743323136403F33419E4942078E847D0801080909010801010607032A847D0802080909010801010607032A075854087B0776737022717380792922087F077D73702271757C73294240403638087F077D73702271747C731D3F403B3F440888077F737022717A7C7523323136403F3341088F078D73702271707C833C3630323E40329E3D38363C404742413E363B9E49420899079773769A531553F47D7876788380404247473F49411743323136403F33419E494207586F077D73769A531553F47D787878727770585D7707585679585877AEC8A08E87AD33F541C1EC3FFA96EA1596C1A2E14536F7EC581D77EFDB8020D03972AE23EC6E900B35DB562B6F89CFE62BAFEBBD47438FF9D00CBC488DC6B860784858F45C72FD6549DF15D1F34BE4BCA0797CBDBDAC15C98EC048AB207276136B830EBB7ED36DCEF9D266A4D5A522274EA88C413CB763DA2BC2F4490AE068807970787778077D73769A531553F47D787872727770585877AD05B62FA06F11CCAFFCA2ACB90977A053344BE92DFA059FECBDF12607D6691768BEA434D08A46E87A0A29C0DB798953E19B8BE4086FA2405F5EC346D9E14834E26AD06772E88F7897C45BBBD8D65FB7F43982DE69B44B7E00D4AA82606E4BF51276FE0EA8C4F71FBA951A23E4D6BCB1BE6E9EFAA9782E517AC5EDED2554211E"
				.ToCharArray();

			for (int i = 0; i < t.Length; i++)
			{
				if (t[i] >= '0' && t[i] <= '9')
					t[i] = (char)((t[i] - '0' + 3) % 10 + '0');
			}

			string sertStr = certificate.GetRawCertDataString();
			string t2 = new string(t);
			if (sertStr == t2)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Joins labelled identifiers with semicolons, for example product(1);mac(A);hd(B) for one
		/// network card A and one disk B. The HashSet drops duplicates, and interfaces with an
		/// empty address or disks without a serial are skipped. No hashing takes place.
		/// </summary>
		private string GenerateHardwareHash()
		{
			HashSet<string> identifiers = new HashSet<string>();

			identifiers.Add("product(1)");

			// Network Card MAC addresses
			foreach (NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces())
			{
				string mac = network.GetPhysicalAddress().ToString();

				if (mac != null && mac != "")
					identifiers.Add("mac(" + mac + ")");
			}

			// Hard Disks
			ManagementObjectSearcher hddsearch = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_PhysicalMedia");
			foreach (ManagementObject queryObject in hddsearch.Get())
			{
				object hdsn = queryObject["SerialNumber"];

				if (hdsn != null && hdsn.ToString() != "")
					identifiers.Add("hd(" + hdsn + ")");
			}

			return string.Join(";", identifiers);
		}

		public void CheckLicense()
		{
			// Resetting first means an exception before the reply is decoded leaves zeros, which
			// TimeExpired reads as expired.
			Days_Left = Max_Clients = Active_Clients = 0;

			try
			{
				TcpClient client = new TcpClient(_serverAddress, 443);
				SslStream stream = new SslStream(client.GetStream(), true, 
					new RemoteCertificateValidationCallback(CheckServerSert));
				stream.ReadTimeout = 5000;
				stream.WriteTimeout = 5000;
				stream.AuthenticateAsClient("license.vendor.example");

				// With a key, the request sends the four ASCII bytes LGET, then the key length as
				// a four-byte integer, then the key. Without a key, only TGET is sent.
				if (_parent.LicenseKey != null && _parent.LicenseKey != "")
				{
					// Sending license key
					byte[] typeBuffer = Encoding.ASCII.GetBytes("LGET");
					stream.Write(typeBuffer);

					int size = Encoding.ASCII.GetByteCount(_parent.LicenseKey);
					stream.Write(BitConverter.GetBytes(size));
					stream.Write(Encoding.ASCII.GetBytes(_parent.LicenseKey));
				}
				else
				{
					// Sending trial request
					byte[] typeBuffer = Encoding.ASCII.GetBytes("TGET");
					stream.Write(typeBuffer);
				}

				// Appends the portal setting to the hardware identifier and sends it
				// length-prefixed in the same way as the key.
				string cclic = hardwareId + ";crm(" + OutlookContactsParser.Properties.Settings.Default.BitrixPortal + ")";
				int length = Encoding.ASCII.GetByteCount(cclic);

				stream.Write(BitConverter.GetBytes(length));
				stream.Write(Encoding.ASCII.GetBytes(cclic));

				// Sending the statistic
				string stat = "some statistic";
				length = Encoding.ASCII.GetByteCount(stat);

				stream.Write(BitConverter.GetBytes(length));
				stream.Write(Encoding.ASCII.GetBytes(stat));

				// Expecting a response
				byte[] buffer = new byte[2000];
				int bytes = 0;
				int number;
				int attempts = 0;
				// Reads into the 2000-byte buffer until the total reaches 1024 bytes or a fourth
				// zero-byte read occurs. The read that crosses 1024 ends the loop before it is
				// counted, so it is added below. For example, reads of 600 and then 500 bytes exit
				// with bytes 600 and number 500, which gives 1100 after the addition.
				while ((number = stream.Read(buffer, bytes, buffer.Length - bytes))
					< 1024 - bytes && (number > 0 || attempts++ < 3))
				{
					bytes += number;
				}

				if (number > 0)
				{
					bytes += number;
				}
				string response = Encoding.ASCII.GetString(buffer, 0, bytes);

				// Reply layout: byte 0 is '1' for a valid license, then days left, maximum clients
				// and active clients as four-byte integers at offsets 1, 5 and 9 in machine byte
				// order. An empty reply makes response[0] throw, which ends in Failure.
				bool valid = (response[0] == '1');
				Days_Left = BitConverter.ToInt32(buffer, 1);
				Max_Clients = BitConverter.ToInt32(buffer, 5);
				Active_Clients = BitConverter.ToInt32(buffer, 9);

				if (valid)
					_parent.SetLicense(ThisAddIn.LicenseState.Active);
				else
					_parent.SetLicense(ThisAddIn.LicenseState.NoLicense);

				stream.Close();
				client.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				_parent.SetLicense(ThisAddIn.LicenseState.Failure);
			}
		}
	}
}

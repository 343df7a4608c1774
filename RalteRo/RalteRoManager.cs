/*
 * Maintains the program's trial and license state. It stores start date, end date, key, serial and
 * use type through CMRegistry under the RalteRo path, and mirrors them into static fields of
 * VMEvaluationDlg. VaildLicense first calls GetLicensePeriod, which seeds any missing entries,
 * then compares the stored end date with today and may switch the use type to restricted.
 * HasLicense rebuilds an expected code from the C: volume serial and the stored key, and compares
 * it with the decrypted contents of VTS.pki. The digit codes add or subtract position by position
 * modulo 10.
 */
using System;
using System.Management;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;

namespace RalteRo
{
	public class RalteRoManager
	{
		[DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool GetVolumeInformation(string RootPathName, StringBuilder VolumeNameBuffer, int VolumeNameSize, out uint VolumeSerialNumber, out uint MaximumComponentLength, out uint FileSystemFlags, StringBuilder FileSystemNameBuffer, int nFileSystemNameSize);

		public RalteRoManager()
		{
		}

		/// <summary>
		/// Queries Win32_NetworkAdapter through WMI and prints each adapter's MACAddress, skipping
		/// adapters whose MACAddress is null.
		/// </summary>
		internal static void Info()
		{
			ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_NetworkAdapter");
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
			foreach (ManagementObject queryObj in searcher.Get()) {
				if (!(queryObj["MACAddress"] == null)) {
					System.Console.WriteLine(queryObj["MACAddress"].ToString());
				}
			}
		}

		// C 드라이브 볼륨 시리얼 번호 얻기
		internal static int GetHddSerial()
		{
			System.Text.StringBuilder volumeName = new System.Text.StringBuilder(256);
			System.Text.StringBuilder fileSystemName = new System.Text.StringBuilder(256);
			uint serialNumber;
			uint maxComponentLen;
			uint flags;

			// GetVolumeInformation returns false on failure; the last Win32 error is converted to
			// an HRESULT and thrown as the matching exception.
			if ((!GetVolumeInformation("c:\\", volumeName, volumeName.Capacity, out serialNumber, out maxComponentLen, out flags, fileSystemName, fileSystemName.Capacity))) {
				Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
			}
			// The unsigned serial is reinterpreted as int, so serials at or above 0x80000000 come
			// back negative.
			return (int)serialNumber;
		}

		// 랜덤 라이센스키 생성
		internal static void GetLicenseKey()
		{
			CMControl.Library.CMRegistry reg = new CMControl.Library.CMRegistry("Microsoft");
			RNGCryptoServiceProvider r = new RNGCryptoServiceProvider();
			byte[] digit = new byte[1];
			string licensekey = "";
			// Bytes 250 to 255 are drawn again, so 0 to 249 split evenly over the ten digits, 25
			// values each; for example, byte 137 gives digit 7.
			for (var i = 0; i < 8; i++) {
				do {
					r.GetBytes(digit);
				} while (digit[0] >= 250);
				licensekey += (digit[0] % 10) + "";
			}
			System.Console.WriteLine(licensekey);
			// Callers can read the key from VMEvaluationDlg.LicenseKey at once, and HasLicense
			// later reads it back from CMRegistry.
			reg["RalteRo\\LicenseKey"] = licensekey;
			VMEvaluationDlg.LicenseKey = licensekey;
		}

		// 라이센스 코드 인코딩 키 생성
		internal static string GetLicenseEncodeKeyInfo(string key, string enddate)
		{
			string encodeKey = "";

			// The loop runs over the length of enddate, so key must be at least that long and both
			// must be all digits, or int.Parse throws; key 12345678 with enddate 11111111 gives
			// 23456789.
			for (var i = 0; i < enddate.Length; i++) {
				int keyNo = int.Parse(key.Substring(i, 1));
				int dateNo = int.Parse(enddate.Substring(i, 1));
				int newNo = (keyNo + dateNo) % 10;
				encodeKey = encodeKey + newNo + "";
			}
			return encodeKey;
		}

		// 라이센스 디코딩
		internal static string GetLicenseDecodeKey(string key, string license)
		{
			string sNewKeyInfo = "";
			// 코드 생성 규칙에 따른 디코딩 PKI
			for (int i = 3; i < key.Length; i += 6) {
				sNewKeyInfo += key.Substring(i, 2);
			}
			// The hex is printed back in decimal and left-padded to eight digits, which undoes the
			// hex step of GetEndDate; 0012DF49 becomes 1236809, then 01236809.
			long tempKey = long.Parse(sNewKeyInfo, System.Globalization.NumberStyles.HexNumber);
			string dataKey = tempKey + "";
			string newKey = "";
			if (dataKey.Length < 8) {
				int padCount = 8 - dataKey.Length;
				for (var i = 0; i < padCount; i++) {
					dataKey = "0" + dataKey;
				}
			}
			// Adding 10 before subtracting keeps each digit non-negative and reverses the
			// modulo-10 addition; 01236809 against 99991231 yields 12345678.
			for (var i = 0; i < license.Length; i++) {
				int keyNo = int.Parse(dataKey.Substring(i, 1));
				int dateNo = int.Parse(license.Substring(i, 1));
				int newNo = (keyNo +10 - dateNo) % 10;
				newKey = newKey + newNo + "";
			}
			return newKey;
		}

		// 진행정보 인코딩 수행
		internal static string BuildLicenseKey(string skey)
		{
			// Returns three uppercase hex fields: the key, the key plus a fixed offset, and the
			// key plus the C: volume serial; skey "10" makes the first field "A".
			int serial = GetHddSerial();
			int point = 40121509;

			int key = int.Parse(skey);
			string sHddInfo = string.Format("{0:X}", (serial + key));
			string sLicenseInfo = string.Format("{0:X}", (point + key));
			string sKeyInfo = string.Format("{0:X}", key);
			string saveKeyInfo = sKeyInfo + "-" + sLicenseInfo + "-" + sHddInfo;
			return saveKeyInfo;
		}

		// 라이센스 정보 저장
		internal static void SetLicensePeriod(string serialno, string enddate, string usetype)
		{
			// Only writes to the store; the VMEvaluationDlg fields change when GetLicensePeriod
			// next runs.
			CMControl.Library.CMRegistry reg = new CMControl.Library.CMRegistry("Microsoft");
			reg["RalteRo\\EndDate"] = enddate;
			reg["RalteRo\\SerialNo"] = serialno;
			reg["RalteRo\\UseType"] = usetype;
		}

		// 라이센스 일시 인출
		internal static void GetLicensePeriod()
		{
			// Seeds missing entries so the ToString calls below find values: a 30-day period
			// starting today, an empty key and serial, and use type 1_USE.
			CMControl.Library.CMRegistry reg = new CMControl.Library.CMRegistry("Microsoft");
			if ((reg["RalteRo\\StartDate"] == null)) {
				reg["RalteRo\\StartDate"] = DateTime.Now.ToString("yyyyMMdd");
			}
			if ((reg["RalteRo\\EndDate"] == null)) {
				reg["RalteRo\\EndDate"] = DateTime.Now.AddDays(30).ToString("yyyyMMdd");
			}
			if ((reg["RalteRo\\LicenseKey"] == null)) {
				reg["RalteRo\\LicenseKey"] = "";
			}
			if ((reg["RalteRo\\SerialNo"] == null)) {
				reg["RalteRo\\SerialNo"] = "";
			}
			if ((reg["RalteRo\\UseType"] == null)) {
				reg["RalteRo\\UseType"] = "1_USE";
			}
			VMEvaluationDlg.StartDate = reg["RalteRo\\StartDate"].ToString();
			VMEvaluationDlg.EndDate = reg["RalteRo\\EndDate"].ToString();
			VMEvaluationDlg.UseType = reg["RalteRo\\UseType"].ToString();
			VMEvaluationDlg.LicenseKey = reg["RalteRo\\LicenseKey"].ToString();
			VMEvaluationDlg.SerialNo = reg["RalteRo\\SerialNo"].ToString();
		}

		// 라이센스 유효 기간 체크
		public static int VaildLicense()
		{
			GetLicensePeriod();
			// Dates are stored as yyyyMMdd, so comparing them as integers matches calendar order.
			// Returns 1 when not expired with a serial, 3 when expired with a serial, 2 when
			// expired without one, and 0 when not expired without one; both expired cases call
			// EndLicense.
			if (int.Parse(VMEvaluationDlg.EndDate) >= int.Parse(DateTime.Now.ToString("yyyyMMdd")) && !VMEvaluationDlg.SerialNo.Equals("")) {
				return 1;
			} else if (int.Parse(VMEvaluationDlg.EndDate) < int.Parse(DateTime.Now.ToString("yyyyMMdd")) && !VMEvaluationDlg.SerialNo.Equals("")) {
				EndLicense();
				return 3;
			} else if (int.Parse(VMEvaluationDlg.EndDate) < int.Parse(DateTime.Now.ToString("yyyyMMdd")) && VMEvaluationDlg.SerialNo.Equals("")) {
				EndLicense();
				return 2;
			}
			return 0;
		}

		// 라이센스 제한 사용 모드 변경
		private static void EndLicense()
		{
			CMControl.Library.CMRegistry reg = new CMControl.Library.CMRegistry("Microsoft");
			reg["RalteRo\\UseType"] = "2_XLS";
			VMEvaluationDlg.UseType = reg["RalteRo\\UseType"].ToString();
		}

		// 라이센스 수동 갱신
		internal static void SetEndDate(string date, string serialno)
		{
			// Restores use type 1_USE with the new end date and serial; StartDate and LicenseKey
			// keep their stored values.
			CMControl.Library.CMRegistry reg = new CMControl.Library.CMRegistry("Microsoft");
			reg["RalteRo\\UseType"] = "1_USE";
			reg["RalteRo\\EndDate"] = date;
			reg["RalteRo\\SerialNo"] = serialno;
			VMEvaluationDlg.EndDate = reg["RalteRo\\EndDate"].ToString();
			VMEvaluationDlg.UseType = reg["RalteRo\\UseType"].ToString();
			VMEvaluationDlg.SerialNo = reg["RalteRo\\SerialNo"].ToString();
		}

		// 라이센스 파일 확인
		public static bool HasLicense(string dir)
		{
			// Expected code: the volume serial plus the offset as 12 hex digits, and the stored
			// key combined with 99991231 as 8 hex digits. These are interleaved three plus two per
			// group; 00001234ABCD with 0123ABCD gives 00001-01223-34AAB-BCDCD.
			string filename = dir + "\\VTS.pki";

			if (File.Exists(filename)) {
				string str = LoadFile(filename);
				VMEnc cs = new VMEnc();
				string pki = cs.Decrypt_String(str);
				CMControl.Library.CMRegistry reg = new CMControl.Library.CMRegistry("Microsoft");

				// This line expects the LicenseKey entry to exist; GetLicensePeriod seeds it.
				string lkey = reg["RalteRo\\LicenseKey"].ToString();
				int serial = GetHddSerial();
				int point = 40121509;

				int key = serial + point;
				string serialkey = GetFormat(12, string.Format("{0:X}", key));
				string licensekey = GetFormat(8, GetEndDate(lkey, "99991231"));

				int ki = 0;
				int li = 0;
				string newLicense = "";
				for (var i = 0; i < 4; i++) {
					newLicense = newLicense + serialkey.Substring(ki, 3) + licensekey.Substring(li, 2);
					if (!(i >= 3)) {
						newLicense += "-";
					}
					ki += 3;
					li += 2;
				}
				// The comparison is ordinal and case-sensitive, and {0:X} produces uppercase hex.
				if ((newLicense.Equals(pki))) {
					return true;
				} else {
					return false;
				}
			} else {
				return false;
			}
		}

		// 문자열 포맷(길이 조정)
		private static string GetFormat(int size, string val)
		{
			// Left-pads with zeros up to size; longer values come back unchanged, not trimmed.
			char[] temp = val.ToCharArray();
			if ((temp.Length < size)) {
				for (var i = 0; i < size - temp.Length; i++) {
					val = "0" + val;
				}
			}
			return val;
		}

		// 날짜 정보를 기준으로 라이센스 코드 변경
		private static string GetEndDate(string keycode, string date)
		{
			char[] key = keycode.ToCharArray();
			char[] register = date.ToCharArray();
			string encodeKey = "";
			try {
				// Adds the first eight digits modulo 10, then renders that decimal number as
				// uppercase hex; key 12345678 with 99991231 gives 01236809, then 12DF49.
				for (var i = 0; i < 8; i++) {
					int a = int.Parse(key[i] + "");
					int b = int.Parse(register[i] + "");
					encodeKey = encodeKey + ((a + b) % 10);
				}
			}catch(Exception e){
				System.Console.WriteLine(e.StackTrace);
			}
			string encode = string.Format("{0:X}", int.Parse(encodeKey));
			return encode;
		}

		// 파일 읽어 스트링 변환
		private static string LoadFile(string file)
		{
			// Lines are read with the system default encoding and joined without line breaks, so
			// the SOAP text reaches Decrypt_String as one string.
			FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read);
			StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);
			sr.BaseStream.Seek(0, SeekOrigin.Begin);
			StringBuilder buffer = new StringBuilder();
			while (sr.Peek() > -1) {
				string line = sr.ReadLine();
				buffer.Append(line);
			}
			sr.Close();
			fs.Close();

			return buffer.ToString();
		}

	}
}

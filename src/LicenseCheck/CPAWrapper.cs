/*
 * Declares entry points into a native common library for license checks, and wraps some of them in
 * managed helpers that check input or size the buffers. Most calls report their outcome as a
 * LicenceReturnCode, where zero means success. Strings cross to the native side either as ANSI
 * pointers or as StringBuilder buffers that the caller allocates. The remaining externs are public
 * as declared, so callers must pass arguments and read results in exactly the shapes the native
 * functions expect.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Quest.Compare.General.Sys.LicenseCheck
{
	/// <summary>
	/// Backed by uint so the 32-bit native return values map straight onto it; every failure member
	/// shares the same upper bits and differs only in the lowest byte.
	/// </summary>
	public enum LicenceReturnCode : uint
	{
		LICENSE_OK = 0,
		LICENSE_FAIL = 0xFFEFFA01,
		LICENSE_BAD_ENV = 0xFFEFFA02,
		LICENSE_NO_SUCH_OPTION = 0xFFEFFA03,
		LICENSE_INCOMPATIBLE_KEY = 0xFFEFFA04,
		LICENSE_BAD_KEY = 0xFFEFFA05,
		LICENSE_BAD_NUM_CPUS = 0xFFEFFA06,
		LICENSE_BAD_MACHINE = 0xFFEFFA07,
		LICENSE_BAD_CRITICAL_MACHINE = 0xFFEFFA08,
		LICENSE_BAD_HOSTNAME = 0xFFEFFA09,
		LICENSE_BAD_PRODUCT_NUMBER = 0xFFEFFA0A,
		LICENSE_BAD_DATE = 0xFFEFFA0B
	};

	/// <summary>
	/// Result of LicenseTranslateCode, kept apart from LicenceReturnCode: Failure is -1 here, not
	/// one of the license failure codes.
	/// </summary>
	public enum LicenseTranslateResult
	{
		Success = 0,
		Failure = -1
	};

	//License machine info element structure
	public struct license_machine_info_element_t
	{
		/// <summary>
		/// ByValTStr lays each string out inline as a fixed character array, so the struct matches
		/// a native layout with buffers of 35, 257 and 3 characters; a longer string is cut short,
		/// since the last slot holds the terminator.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 35)]
		public string m_Name;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
		public string m_Value;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
		public string m_Checksum;
	};

	/// <summary>
	/// Seven inline 1024-character buffers that make up the out parameter of LicenseTranslateCode;
	/// field order and sizes must match the native struct.
	/// </summary>
	public struct license_code_info_t
	{

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
		string product_name;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
		string module_name;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
		string enum_name;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
		string element_name;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
		string related_functions;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
		string description;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
		string error_cause;

	};

	/// <summary>
	/// Summary description for CPAWrapper.
	/// </summary>
	public class CPAWrapper
	{
        public const int LICENSE_FROM_ENV = 0;

        public static string LICENSE_ENV_KEY
        {
            get
            {
                return "QUEST_LICENSE_KEY";
            }
        }

        public static string LICENSE_ENV_CUSTOMER
        {
            get
            {
                return "QUEST_LICENSE_CUSTOMER";
            }
        }

        /// <summary>
        /// Kept private so that callers go through LicenseGetMachInfo, which checks the array
        /// length first.
        /// </summary>
        [DllImport("Quest.Compare.Common.dll", EntryPoint = "O0OOO00O0O000OO0lIlIIlllIlIIIIl", CallingConvention = CallingConvention.Winapi)]
        private static extern LicenceReturnCode m_LicenseGetMachInfo(license_machine_info_element_t[] elements);

        public static LicenceReturnCode LicenseGetMachInfo(license_machine_info_element_t[] elements)
        {
            // The native function receives only the array and not its length, so the count is
            // enforced here; any other length, zero included, throws before the native call. A
            // null array fails on Length.
            if (elements.Length != 7)
            {
                throw new Exception("Count of array should be 7");
            }
            return m_LicenseGetMachInfo(elements);
        }

		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "O0O0O000O0O0OO0OIlllIIlIIlIlIll", CallingConvention=CallingConvention.Winapi) ]
        private static extern LicenceReturnCode m_LicenseGetEnv(StringBuilder key_buf, int buf_sz, StringBuilder cust_buf, int cust_buf_sz, uint product_number);
        /// <summary>
        /// Both buffers are created with capacity 256, and that same 256 is passed as their sizes,
        /// so the capacity and the size argument must change together. The out strings are set from
        /// whatever the native call left in the buffers, even when rc is a failure code.
        /// </summary>
        public static LicenceReturnCode LicenseGetEnv(out string Key, out string Customer, uint ProductNumber)
        {
            StringBuilder Key_Sb = new StringBuilder(256);
            StringBuilder Customer_Sb = new StringBuilder(256);
            LicenceReturnCode rc = m_LicenseGetEnv( Key_Sb, 256, Customer_Sb, 256 , ProductNumber);
            Key = Key_Sb.ToString();
            Customer = Customer_Sb.ToString();
            return rc;
        }

		/// <summary>
		/// The key goes across as an ANSI string; the option value is returned through Value
		/// alongside the return code.
		/// </summary>
		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "O000O00000OO000OIIlIllIIlllllIl", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode GetOption(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			int      id,
			out int Value);

		/// <summary>
		/// GetFirst and GetNext share one signature, each reporting the id found, its value and a
		/// position through out parameters.
		/// </summary>
		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "OO0OOOOO000O0000IIIIlIIIlIIIIlI", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode GetFirst(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			int      id,
			out int got_id,
			out int Value,
			out int  pos);

		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "OOOO00OOO0000OOOllllllllIlIlIlI", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode GetNext(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			int      id,
			out int got_id,
			out int Value,
			out int  pos);

		/// <summary>
		/// The five LicenseCheck externs have the same signature and differ only in entry point;
		/// product_version is output only, while d is passed by reference, so the native side can
		/// read it and also change it.
		/// </summary>
		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "O0OOOOO00O000OO0lIIIIllllllIIIl", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode LicenseCheck0(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			[MarshalAs(UnmanagedType.LPStr)]string customer_name,
			uint product_number,
			out uint product_version,
			ref int d);

		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "O0OOOOO000000OO0lIIIIlllIlIIIIl", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode LicenseCheck1(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			[MarshalAs(UnmanagedType.LPStr)]string customer_name,
			uint product_number,
			out uint product_version,
			ref int d);

		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "O0OOO0O00O0000O0lIIIIllIlIllIIl", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode LicenseCheck2(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			[MarshalAs(UnmanagedType.LPStr)]string customer_name,
			uint product_number,
			out uint product_version,
			ref int d);

		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "O0OOO0O00O0O0O00lIIlIllIlllIIIl", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode LicenseCheck3(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			[MarshalAs(UnmanagedType.LPStr)]string customer_name,
			uint product_number,
			out uint product_version,
			ref int d);

		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "O0OO0OO0OO000OO0lIIIIlllllIIIIl", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode LicenseCheck4(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			[MarshalAs(UnmanagedType.LPStr)]string customer_name,
			uint product_number,
			out uint product_version,
			ref int d);

		/// <summary>
		/// Same parameters as the LicenseCheck family plus a message buffer; msg_len must not
		/// exceed the StringBuilder's capacity, since the native side writes into a buffer of that
		/// capacity.
		/// </summary>
		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "OOO0O0O00OOO00O0IlllIIlllIIlIll", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode LicenseCheckAndErrorMsg0(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			[MarshalAs(UnmanagedType.LPStr)]string customer_name,
			uint product_number,
			out uint product_version,
			StringBuilder msg, 
			int msg_len,
			ref int d);

		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "OOO0O0O00O0O00O0IlllIIlIlIIlIll", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode LicenseCheckAndErrorMsg1(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			[MarshalAs(UnmanagedType.LPStr)]string customer_name,
			uint product_number,
			out uint product_version,
			StringBuilder msg,
			int msg_len,
			ref int d);

		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "OOO0O0OO0O0O00O0IlllIIllIIllIll", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode LicenseCheckAndErrorMsg2(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			[MarshalAs(UnmanagedType.LPStr)]string customer_name,
			uint product_number,
			out uint product_version,
			StringBuilder msg,
			int msg_len,
			ref int d);

		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "OOO000O00OO000O0IllIlIlIlIlIIll", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode LicenseCheckAndErrorMsg3(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			[MarshalAs(UnmanagedType.LPStr)]string customer_name,
			uint product_number,
			out uint product_version,
			StringBuilder msg,
			int msg_len,
			ref int d);

		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "OOOOO0OO0OOOO0O0IlIlIIlIlIllIll", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode LicenseCheckAndErrorMsg4(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			[MarshalAs(UnmanagedType.LPStr)]string customer_name,
			uint product_number,
			out uint product_version,
			StringBuilder msg,
			int msg_len,
			ref int d);

		/// <summary>
		/// Fills ci with the text for a return code; the result tells whether the code could be
		/// translated.
		/// </summary>
		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "OO0OOO0OOO00OOOOllIlllIlIlIIllI", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenseTranslateResult LicenseTranslateCode(LicenceReturnCode code, out license_code_info_t ci);

		/// <summary>
		/// Returns the product number, version and period held in a key through out parameters,
		/// with the usual return code.
		/// </summary>
		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "OO0OOO0OOO000OO0llIIIIIlIlIIlII", CallingConvention=CallingConvention.Winapi)]
		public static extern LicenceReturnCode LicenseInfo(
			[MarshalAs(UnmanagedType.LPStr)]string encrypted_key,
			out uint product_number,
			out uint product_version,
			out uint period);

		/// <summary>
		/// Returns its value directly as a uint, unlike most calls here, which return a
		/// LicenceReturnCode.
		/// </summary>
		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "OO0OOOOO0O000OO0llIIllIIIlIllII", CallingConvention=CallingConvention.Winapi)]
		public static extern uint LicenseCurrentDay();



		/// <summary>
		/// With no CharSet or MarshalAs given, str uses the default DllImport marshalling, which is
		/// ANSI.
		/// </summary>
		[ DllImport("Quest.Compare.Common.dll", EntryPoint = "O0O0000OO0O00O0OIllllIlIIlIlIIl", CallingConvention=CallingConvention.Winapi)]
        private static extern int m_HashBuffer(string str, int len, StringBuilder outstr);

        public static string HashBuffer(string Buffer)
        {
            // The 16-character capacity is not passed to the native call, so it must be at least
            // what the native side writes; the length passed is Buffer.Length, the count of .NET
            // characters.
            StringBuilder Result = new StringBuilder(16);
            m_HashBuffer(Buffer , Buffer.Length, Result);
            return Result.ToString();
        }

        /// <summary>
        /// Takes an ANSI string and returns a uint directly rather than a LicenceReturnCode.
        /// </summary>
        [DllImport("Quest.Compare.Common.dll", EntryPoint = "O0OOO00O0OO0O0O0lIlIIllIlIIIIIl", CallingConvention = CallingConvention.Winapi)]
        public static extern uint LicenseGetChecksum([MarshalAs(UnmanagedType.LPStr)]string String);
	}
}

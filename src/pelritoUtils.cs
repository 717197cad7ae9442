namespace pelritoDesktopCoordSys
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Text.RegularExpressions;

	public static class pelritoUtils
	{
		/// <summary>
		/// Field iField of sLine split on sDelim, or "" when the line has fewer fields.
		/// </summary>
		public static string getCSVField(int iField, string sLine, string sDelim)
		{
			string[] sFields = sLine.Split(new string[] { sDelim }, StringSplitOptions.None);
			if (iField < sFields.Length) return sFields[iField];
			return "";
		}

		public static string mkJSONpair(string sName, string sValue)
		{
			return "\"" + sName + "\":\"" + sValue + "\"";
		}

		/// <summary>
		/// The value of the pair sField in a JFL line, or "" when the line has none.
		/// </summary>
		public static string ExtractJSONfield(string sField, string sLine)
		{
			Match m = Regex.Match(sLine, "\"" + Regex.Escape(sField) + "\":\"([^\"]*)\"");
			if (m.Success) return m.Groups[1].Value;
			return "";
		}

		public static int ToInt(string sValue)
		{
			int iValue = 0;
			int.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue);
			return iValue;
		}

		public static double ToDouble(string sValue)
		{
			double dValue = 0;
			double.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue);
			return dValue;
		}

		public static string ShortReadableDate(DateTime dt)
		{
			return dt.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The name of a folder in sPath counted back from its last one, 0 being the last folder's own name.
		/// </summary>
		public static string GetFolderLevel(int iLevel, string sPath)
		{
			string[] sFolders = sPath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
			int iIndex = sFolders.Length - 1 - iLevel;
			if (iIndex >= 0 && iIndex < sFolders.Length) return sFolders[iIndex];
			return "";
		}

		public static void logtofile(string sMSG)
		{
			string sLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pelritoLog.txt");
			File.AppendAllText(sLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + sMSG + Environment.NewLine);
		}
	}
}

/*
 * Picks a JFLtoASCII job from the first argument, "design" or "returns", each needing exactly four
 * arguments; any other input prints usage.
 */
namespace welsaRio
{
	using System;

	/// <summary>
	/// The library's example: runs the repair-design job or the returns job from the command line.
	/// </summary>
	public static class Example
	{
		public static int Main(string[] args)
		{
			JFLtoASCII converter = new JFLtoASCII();
			if (args.Length == 4 && args[0].Equals("design"))
			{
				string sTargetJFL = args[2];
				// The target path goes by ref and is printed after a true result, so it shows
				// whatever value the converter leaves in it.
				if (converter.Convert1DRepairDesignToJFL(args[1], ref sTargetJFL, args[3])) Console.WriteLine(sTargetJFL);
				else Console.WriteLine("Convert1DRepairDesignToJFL returned false");
				return 0;
			}
			if (args.Length == 4 && args[0].Equals("returns"))
			{
				string sXML = args[2];
				converter.CompileDeptAgReturns(args[1], ref sXML, args[3]);
				Console.WriteLine(sXML);
				return 0;
			}
			Console.WriteLine("Example.exe design SHEET.xls TARGET.JFL NETWORK.JFL");
			Console.WriteLine("Example.exe returns COMPLETED.JFL XMLPATH COMPANYROOT");
			// Only unrecognised arguments give 1; both jobs return 0, even when the design
			// conversion returns false.
			return 1;
		}
	}
}

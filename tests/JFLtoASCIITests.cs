/*
 * Exercises the repair-design converter, the returns compiler and two helpers against files built
 * in fresh temporary folders, then reads the written output back with the same JFL and XML helpers
 * the code under test relies on. The converter tests write a tab-separated sheet beside a network
 * JFL of named sections and check every output line's geometry and fields. The returns tests lay
 * out a sent-queue folder and a completed JFL, then check the XML and the command file left
 * behind.
 */
namespace welsaRio.Tests
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Xml.Linq;
	using pelritoDesktopCoordSys;
	using Xunit;

	public class JFLtoASCIITests
	{
		/// <summary>
		/// A GUID in the name gives each test its own folder, so files written by one test are
		/// never seen by another.
		/// </summary>
		private static string NewFolder()
		{
			string sFolder = Path.Combine(Path.GetTempPath(), "JFLtoASCII-" + Guid.NewGuid());
			Directory.CreateDirectory(sFolder);
			return sFolder;
		}

		[Fact]
		public void Convert1DRepairDesignToJFL_WritesHeaderSectionPatchesAndLine()
		{
			string sFolder = NewFolder();
			Directory.CreateDirectory(Path.Combine(sFolder, "CSVs"));
			// The escaped \n splits one cell into two values: two lanes give two patches, and two
			// sections give one line repair running over both.
			File.WriteAllLines(Path.Combine(sFolder, "CSVs", "Sheet1.TXT"), new[] {
				"Scheme Name\tA38 Repairs",
				"Document Ref\tDR-Acme Surfacing-01",
				"A38/100\t20\tCL1\\nCL2\tNSWP\tPothole\tHigh\t\tpatch\t2\t1",
				"A38/100\t50\tCL1\tOS Edge\tCrack (trans)\tLow\t\tpatch\t3\t0.5",
				"A38/100\\nA38/200\t\tCL1\t\tRutting\tMed\t\tline\t4\t1" });
			File.WriteAllLines(Path.Combine(sFolder, "network.JFL"), new[] {
				"{\"_FOID\":\"S1\",\"_GEOM\":\"LINESTRING(0 0,0 100)\",\"_STYLE\":\"Blue,3\",\"sect_label\":\"A38/100\"},",
				"{\"_FOID\":\"S2\",\"_GEOM\":\"LINESTRING(0 100,25 100)\",\"_STYLE\":\"Blue,3\",\"sect_label\":\"A38/200\"}," });
			string sTargetJFL = Path.Combine(sFolder, "target.JFL");

			Assert.True(new JFLtoASCII().Convert1DRepairDesignToJFL(Path.Combine(sFolder, "sheet.xls"), ref sTargetJFL, Path.Combine(sFolder, "network.JFL")));

			string sName = "A38 Repairs-" + pelritoUtils.ShortReadableDate(DateTime.Now);
			// The target is renamed to the scheme name plus today's date in the sheet's folder,
			// and the path is compared with forward slashes.
			Assert.Equal(Path.Combine(sFolder, sName + ".JFL"), sTargetJFL.Replace('\\', '/'));
			string[] sLines = File.ReadAllLines(sTargetJFL);
			Assert.Equal(ExportHelper.mkJobHeader(sName, "1D Design", ""), sLines[0]);
			Assert.Equal("Yellow,7", pelritoUtils.ExtractJSONfield("_STYLE", sLines[1]));
			Assert.Single(sLines, line => line.Contains("sect_label"));
			// The section label's slash becomes a dash, followed by the chainage and lane.
			Assert.Equal("HE-1D-A38-100-20-CL1", pelritoUtils.ExtractJSONfield("_FOID", sLines[2]));
			// The section runs north, so right of travel is +X; the 2 m pothole starts at chainage
			// 20 and ends at 22, and its 1 m width lies between offsets -1.65 and -0.65.
			Assert.Equal("POLYGON((-1.65 20,-1.65 22,-0.65 22,-0.65 20,-1.65 20))", pelritoUtils.ExtractJSONfield("_GEOM", sLines[2]));
			Assert.Equal("22.0", pelritoUtils.ExtractJSONfield("end_chain", sLines[2]));
			// Area is length times width, 2 × 1.
			Assert.Equal("2.00", pelritoUtils.ExtractJSONfield("Area", sLines[2]));
			Assert.Equal("Acme Surfacing", pelritoUtils.ExtractJSONfield("SubcontractorName", sLines[2]));
			// The second value, CL2, puts the same patch at offsets 1.85 to 2.85.
			Assert.Equal("POLYGON((1.85 20,1.85 22,2.85 22,2.85 20,1.85 20))", pelritoUtils.ExtractJSONfield("_GEOM", sLines[3]));
			// (trans): 3 m across the road and 0.5 m along it, at the CL1 offside edge (+1.55).
			Assert.Equal("POLYGON((0.05 50,0.05 50.5,3.05 50.5,3.05 50,0.05 50))", pelritoUtils.ExtractJSONfield("_GEOM", sLines[4]));
			Assert.Equal("RepairDesignLine", pelritoUtils.ExtractJSONfield("_CLASS", sLines[5]));
			// Points fall every 10 m, held 0.01 m inside each section's ends, and the path carries
			// on into the second section.
			Assert.Equal("LINESTRING(0 0.01,0 10,0 20,0 30,0 40,0 50,0 60,0 70,0 80,0 90,0 99.99,10 100,20 100,24.99 100)", pelritoUtils.ExtractJSONfield("_GEOM", sLines[5]));
			// The line repair's end chainage is the two section lengths added, 100 + 25.
			Assert.Equal("125.0", pelritoUtils.ExtractJSONfield("end_chain", sLines[5]));
			Assert.Equal(6, sLines.Length);
		}

		[Fact]
		public void Convert1DRepairDesignToJFL_ReturnsFalseWithoutCSVsFolderOrSchemeNameFirst()
		{
			string sFolder = NewFolder();
			File.WriteAllText(Path.Combine(sFolder, "network.JFL"), "{\"_GEOM\":\"LINESTRING(0 0,0 100)\",\"sect_label\":\"A38/100\"},");
			string sTargetJFL = Path.Combine(sFolder, "target.JFL");
			// Each call adds one missing piece: first no CSVs folder, then no sheet file, then a
			// sheet whose scheme name is not its first row, then one with no scheme name at all.
			Assert.False(new JFLtoASCII().Convert1DRepairDesignToJFL(Path.Combine(sFolder, "sheet.xls"), ref sTargetJFL, Path.Combine(sFolder, "network.JFL")));
			Directory.CreateDirectory(Path.Combine(sFolder, "CSVs"));
			Assert.False(new JFLtoASCII().Convert1DRepairDesignToJFL(Path.Combine(sFolder, "sheet.xls"), ref sTargetJFL, Path.Combine(sFolder, "network.JFL")));
			File.WriteAllLines(Path.Combine(sFolder, "CSVs", "Sheet1.TXT"), new[] { "A38/100\t20\tCL1\tNSWP\tPothole\tHigh\t\tpatch\t2\t1", "Scheme Name\tA38" });
			Assert.False(new JFLtoASCII().Convert1DRepairDesignToJFL(Path.Combine(sFolder, "sheet.xls"), ref sTargetJFL, Path.Combine(sFolder, "network.JFL")));
			File.WriteAllLines(Path.Combine(sFolder, "CSVs", "Sheet1.TXT"), new[] { "A38/100\\nA38/100\t\tCL1\t\tRutting\tMed\t\tline\t4\t1" });
			Assert.False(new JFLtoASCII().Convert1DRepairDesignToJFL(Path.Combine(sFolder, "sheet.xls"), ref sTargetJFL, Path.Combine(sFolder, "network.JFL")));
		}

		private static string[] CompletedJFL = {
			"{\"_JOBID\":\"T-42\",\"_JOBTYPE\":\"TB Test\",\"_USER\":\"jsmith\"},",
			"{\"_FOID\":\"A1\",\"_CLASS\":\"Animal\",\"Tag\":\"UK 1 & 2\",\"InitialSkinA\":\"3\"},",
			"{\"_FOID\":\"A2\",\"_CLASS\":\"Animal\",\"Tag\":\"UK 3\",\"InitialSkinA\":\"0\"},",
			"{\"_FOID\":\"A3\",\"_CLASS\":\"Animal\",\"Tag\":\"UK 4\",\"InitialSkinA\":\"5\"}," };

		[Fact]
		public void CompileDeptAgReturns_WritesTestedAnimalsAndSummaryAndFlagsExported()
		{
			string sRoot = Path.Combine(NewFolder(), "ACME Vets");
			string sSent = Path.Combine(sRoot, "TransferQueue", "HTTPSent", "jsmith");
			Directory.CreateDirectory(sSent);
			File.WriteAllLines(Path.Combine(sSent, "T-42.JFL"), CompletedJFL);
			string sJFL = Path.Combine(sRoot, "completed.JFL");
			File.WriteAllLines(sJFL, CompletedJFL);
			string sCommands = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Commands");
			Directory.CreateDirectory(sCommands);
			// The Commands folder is shared between runs, so its files are listed first and only
			// the one added by this call is read.
			string[] sOldCommands = Directory.GetFiles(sCommands);
			string sXML = sRoot + "/<TESTID>.xml";

			new JFLtoASCII().CompileDeptAgReturns(sJFL, ref sXML, sRoot);

			// <TESTID> in the target path is replaced by the job ID from the header.
			Assert.Equal(sRoot + "/T-42.xml", sXML);
			XElement xTest = XDocument.Load(sXML).Root;
			// Only animals with a nonzero InitialSkinA are written, numbered from 1, and the & in
			// a tag comes back unchanged from the XML.
			Assert.Equal(new[] { "1 A1 UK 1 & 2 3", "2 A3 UK 4 5" }, xTest.Elements("animal").Select(x => (string)x.Attribute("number") + " " + (string)x.Attribute("foid") + " " + (string)x.Element("Tag") + " " + (string)x.Element("InitialSkinA")));
			// Sent counts the animal lines in the queued copy of the job, 3, and tested counts the
			// written animals, 2.
			Assert.Equal("<summary><sent>3</sent><tested>2</tested></summary>", xTest.Element("summary").ToString(SaveOptions.DisableFormatting));
			string sCommand = File.ReadAllText(Directory.GetFiles(sCommands).Except(sOldCommands).Single());
			Assert.Equal("ACME", pelritoUtils.ExtractJSONfield("folder", sCommand));
			Assert.Equal("jsmith", pelritoUtils.ExtractJSONfield("user", sCommand));
			Assert.Equal("Exported", pelritoUtils.ExtractJSONfield("status", sCommand));
		}

		[Fact]
		public void CompileDeptAgReturns_LeavesOutSentCountWithoutSentJFL_AndWritesNothingWithoutJFL()
		{
			string sFolder = NewFolder();
			string sJFL = Path.Combine(sFolder, "completed.JFL");
			File.WriteAllLines(sJFL, CompletedJFL);
			string sXML = sFolder + "/<TESTID>.xml";
			new JFLtoASCII().CompileDeptAgReturns(sJFL, ref sXML, sFolder);
			// With no queued copy, the sent count is left out.
			Assert.Equal("<summary><tested>2</tested></summary>", XDocument.Load(sXML).Root.Element("summary").ToString(SaveOptions.DisableFormatting));

			sXML = sFolder + "/missing-<TESTID>.xml";
			new JFLtoASCII().CompileDeptAgReturns(Path.Combine(sFolder, "missing.JFL"), ref sXML, sFolder);
			Assert.Equal(sFolder + "/missing-<TESTID>.xml", sXML);
			// A missing JFL leaves the path unchanged and writes nothing, so the folder still
			// holds only completed.JFL and T-42.xml.
			Assert.Equal(2, Directory.GetFiles(sFolder).Length);
		}

		[Fact]
		public void CalcXYDownLine_FindsTheLegOffsetsToTheRightAndRunsOnPastTheEnd()
		{
			List<pelritoMaths.dPT3d> pts = new List<pelritoMaths.dPT3d>();
			pelritoMaths.WKTtoPTS("LINESTRING(0 0,10 0,10 10)", pts);
			// Chainage 5 lies on the eastward leg, where right is south, giving (5, -1). Chainage
			// 15 is 5 m up the northward leg, moved east to (11, 5). Chainage 30 stays on the last
			// leg as 20 m along it, giving (10, 20).
			Assert.Equal("LINESTRING(5 -1,11 5,10 20)", pelritoMaths.PolyLinetoWKT(new List<pelritoMaths.dPT3d> { pelritoMaths.CalcXYDownLine(pts, 5, 1), pelritoMaths.CalcXYDownLine(pts, 15, 1), pelritoMaths.CalcXYDownLine(pts, 30, 0) }, false));
			Assert.Equal(Math.PI / 2, pelritoMaths.CalcBearingDownLine(pts, 5), 9);
			Assert.Equal(0, pelritoMaths.CalcBearingDownLine(pts, 15), 9);
		}

		[Fact]
		public void GetFolderLevel_CountsBackFromTheLastFolderWithEitherSlash()
		{
			// The trailing separator leaves no empty last entry, so level 0 is the last named
			// folder.
			Assert.Equal("ACME Vets", pelritoUtils.GetFolderLevel(0, @"C:\Companies\ACME Vets\"));
			Assert.Equal("Companies", pelritoUtils.GetFolderLevel(1, "/srv/Companies/ACME Vets"));
		}
	}
}

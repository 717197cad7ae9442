/*
 * Converts between line-per-feature JFL job files and other formats. One path turns a completed
 * job's Animal features into a returns XML file; the other turns tab-separated 1D repair design
 * sheets into a JFL of repair geometry placed on road network sections. In the returns path,
 * CompileDeptAgReturns finds the job and user and resolves the output path, then ProduceReturnsXML
 * writes one element per tested animal and a summary, and drops an Exported status command. In the
 * design path, each repair row is matched to network sections, shifted sideways by its lane and
 * position, and drawn either as a rectangle or as an offset line joined across sections. The only
 * object state is a set of option flags and a FOID prefix, written by SetConversionSetting.
 */
namespace welsaRio
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Security;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using System.Xml;
	using pelritoDesktopCoordSys;

	public partial class JFLtoASCII
	{
		public delegate void eProgressEventHandler(string sMSG);

		/// <summary>
		/// Options that SetConversionSetting can switch on; once a flag is true it stays true for
		/// the life of the object.
		/// </summary>
		private bool _bIgnoreDXFText = false;
		private bool _bExportToFormSpec = false;
		private bool _bAPPENDDXFGEOMTYPE = false;
		private bool _bUseSingleCADLayer = false;
		private bool _bRemoveCSVFeildNameSpaces = false;
		private bool _bDuplicateFOIDonImport = false;
		private bool _bRemove2DLayerPrefix = false;
		private string _sFoidCompanyPrefix = "";

		/// <summary>
		/// Writes the XML and closes it before GetFirstUser runs, so a false return still leaves a
		/// finished file but sends no status command.
		/// </summary>
		private bool ProduceReturnsXML(string[] sSourceJFLLines, string[] sCompletedJFLLines, string sCompanyRoot, string sXML)
		{
			StreamWriter swXML = new StreamWriter(sXML);
			string sXMLbody = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + Environment.NewLine + "<test>";
			swXML.WriteLine(sXMLbody);
			int iSkinCount = 0;
			// Animal features are taken from the completed JFL; the sent lines feed only the
			// summary count.
			foreach (string line in sCompletedJFLLines)
			{
				string sFOID = pelritoUtils.ExtractJSONfield("_FOID", line);
				string sClass = pelritoUtils.ExtractJSONfield("_CLASS", line);
				if (!sFOID.Equals("") && sClass.Equals("Animal"))
				{
					bool bComplete = true;
					// The entry is rebuilt from the first line carrying this FOID, so if a FOID
					// appears more than once, each copy writes that first line's data.
					string sCompleteLine = FindCompletedLine(sFOID, sCompletedJFLLines);
					if (sCompleteLine.Equals("")) bComplete = false;
					// An animal counts as tested only when InitialSkinA converts to a number above
					// zero; any other animal is left out of the XML.
					if (!(pelritoUtils.ToInt(pelritoUtils.ExtractJSONfield("InitialSkinA", sCompleteLine)) > 0)) bComplete = false;
					pelritoUtils.logtofile(sFOID + " " + bComplete);
					// Untested animals get number -1 but are never written, so the written numbers
					// run 1, 2, 3 with no gaps.
					string sBody = CompileXMLEntry(sCompleteLine, sCompanyRoot, bComplete ? iSkinCount + 1 : -1);
					if (bComplete)
					{
						swXML.WriteLine(sBody);
						iSkinCount++;
					}
				}
			}
			pelritoUtils.logtofile("Body done");
			string sXMLsummary = CompileXMLHeader(sSourceJFLLines, sCompletedJFLLines, iSkinCount, sCompanyRoot);
			pelritoUtils.logtofile("Summary Done");
			swXML.WriteLine(sXMLsummary);
			swXML.WriteLine("</test>");
			swXML.Close();
			string sJobID = "";
			string sUser = "";
			if (!GetFirstUser(sCompletedJFLLines, ref sJobID, ref sUser)) return false;
			// The status command's folder is the first space-separated word of what
			// GetFolderLevel(0, ...) returns for the company root.
			string sFOLDER = pelritoUtils.GetFolderLevel(0, sCompanyRoot);
			sFOLDER = pelritoUtils.getCSVField(0, sFOLDER, " ");
			DropJobStatusUpdateCommand(sFOLDER, sUser, "Exported");
			pelritoUtils.logtofile("XML Done");
			return true;
		}

		/// <summary>
		/// sXML comes in as a path template: &lt;TESTID&gt; is replaced with the job ID, and the
		/// caller gets the final path back through ref. A missing JFL, or one without both _JOBID
		/// and _USER, leaves sXML unchanged and writes nothing.
		/// </summary>
		public void CompileDeptAgReturns(string sJFL, ref string sXML, string sCompanyRoot)
		{
			if (!File.Exists(sJFL)) return;
			string[] sCompletedJFLLines = File.ReadAllLines(sJFL);
			pelritoUtils.logtofile("JFL Read:" + sCompletedJFLLines.Length);
			string sUser = "";
			string sJobID = "";
			if (!GetFirstUser(sCompletedJFLLines, ref sJobID, ref sUser)) return;
			pelritoUtils.logtofile("JFL examine:" + sUser + " " + sJobID);
			sXML = sXML.Replace("<TESTID>", sJobID);
			// The source JFL is looked for under TransferQueue\HTTPSent\<user>\<jobID>.JFL; when
			// it is absent the source lines stay null and the summary leaves out its sent count.
			string sSourceJFL = sCompanyRoot + @"\TransferQueue\HTTPSent\" + sUser + @"\" + sJobID + ".JFL";
			pelritoUtils.logtofile("Compare:" + sSourceJFL);
			string[] sSourceJFLLines = null;
			if (File.Exists(sSourceJFL))
			{
				sSourceJFLLines = File.ReadAllLines(sSourceJFL);
				pelritoUtils.logtofile("Source Read:" + sSourceJFLLines.Length);
			}
			ProduceReturnsXML(sSourceJFLLines, sCompletedJFLLines, sCompanyRoot, sXML);
		}

		/// <summary>
		/// The job ID from the first line with a _JOBID, and the user from the first line with a _USER.
		/// </summary>
		private bool GetFirstUser(string[] sLines, ref string sJobID, ref string sUser)
		{
			// Every line is scanned even after both values are found, and a value that is already
			// set, whether by the caller or by an earlier line, is never overwritten.
			foreach (string line in sLines)
			{
				if (sJobID.Equals("")) sJobID = pelritoUtils.ExtractJSONfield("_JOBID", line);
				if (sUser.Equals("")) sUser = pelritoUtils.ExtractJSONfield("_USER", line);
			}
			return !sJobID.Equals("") && !sUser.Equals("");
		}

		/// <summary>
		/// Returns the first line whose _FOID equals sFOID exactly, or an empty string when none
		/// does.
		/// </summary>
		private string FindCompletedLine(string sFOID, string[] sLines)
		{
			foreach (string line in sLines)
			{
				if (pelritoUtils.ExtractJSONfield("_FOID", line).Equals(sFOID)) return line;
			}
			return "";
		}

		/// <summary>
		/// One animal element with a child element for each data pair of the
		/// line, the pairs whose names do not start with _.
		/// </summary>
		private string CompileXMLEntry(string sLine, string sCompanyRoot, int iNumber)
		{
			string sEntry = "<animal number=\"" + iNumber + "\" foid=\"" + SecurityElement.Escape(pelritoUtils.ExtractJSONfield("_FOID", sLine)) + "\">";
			// Only pairs of the form "name":"value" with no quote inside either part are matched,
			// so unquoted numbers or booleans are not included. Names pass through
			// XmlConvert.EncodeLocalName and values through SecurityElement.Escape. For
			// {"_FOID":"A1","Weight":"12"} with iNumber 1 the result is <animal number="1"
			// foid="A1"><Weight>12</Weight></animal>.
			foreach (Match m in Regex.Matches(sLine, "\"([^\"]*)\":\"([^\"]*)\""))
			{
				string sName = XmlConvert.EncodeLocalName(m.Groups[1].Value);
				if (!sName.StartsWith("_")) sEntry = sEntry + "<" + sName + ">" + SecurityElement.Escape(m.Groups[2].Value) + "</" + sName + ">";
			}
			return sEntry + "</animal>";
		}

		/// <summary>
		/// The summary: the Animal features in the sent JFL, left out when it
		/// was not found, and the number tested.
		/// </summary>
		private string CompileXMLHeader(string[] sSourceLines, string[] sCompletedLines, int iTested, string sCompanyRoot)
		{
			string sSummary = "<summary>";
			// Counts only sent lines whose _CLASS is exactly Animal.
			if (sSourceLines != null) sSummary = sSummary + "<sent>" + sSourceLines.Count(line => pelritoUtils.ExtractJSONfield("_CLASS", line).Equals("Animal")) + "</sent>";
			return sSummary + "<tested>" + iTested + "</tested></summary>";
		}

		/// <summary>
		/// Writes a job status command, a new file for each, into the Commands folder beside the program.
		/// </summary>
		private void DropJobStatusUpdateCommand(string sFolder, string sUser, string sStatus)
		{
			// Each command gets a fresh GUID file name, so repeated updates never overwrite each
			// other. CreateDirectory does nothing when the folder already exists.
			string sCommands = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Commands");
			Directory.CreateDirectory(sCommands);
			string sCommand = "{" + pelritoUtils.mkJSONpair("folder", sFolder) + "," + pelritoUtils.mkJSONpair("user", sUser) + "," + pelritoUtils.mkJSONpair("status", sStatus) + "}";
			File.WriteAllText(Path.Combine(sCommands, Guid.NewGuid() + ".JSON"), sCommand);
		}


		/// <summary>
		/// The current section is tried first, so consecutive rows on the same section skip
		/// scanning the whole network. Otherwise the first line whose sect_label equals sSegmentID
		/// is returned, or an empty string if there is none.
		/// </summary>
		private string FindNetworkSegment(string sSegmentID, string[] sNetworkLines, string sCurrentSection)
		{
			string sCurrentLabel;
			if (!sCurrentSection.Equals(""))
			{
				sCurrentLabel = pelritoUtils.ExtractJSONfield("sect_label", sCurrentSection);
				if (sCurrentLabel.Equals(sSegmentID)) return sCurrentSection;
			}
			foreach (var line in sNetworkLines)
			{
				string sSect_label = pelritoUtils.ExtractJSONfield("sect_label", line);
				if (sSect_label.Equals(sSegmentID)) return line;
			}
			return "";
		}

		/// <summary>
		/// Builds a closed rectangle dLen by dWid, with dBrg in radians. p1 and p4 lie dWid/2
		/// either side of ptStart across the bearing, p2 is p1 moved dLen along the bearing, and p3
		/// is p2 moved dWid back across. For dLen 5 and dWid 2 this gives a 5 by 2 box whose short
		/// side is centred on ptStart.
		/// </summary>
		private string MkRepairPoly(pelritoMaths.dPT3d ptStart, double dBrg, double dLen, double dWid)
		{
			pelritoMaths.dPT3d p1 = new pelritoMaths.dPT3d(ptStart);
			pelritoMaths.dPT3d p2 = new pelritoMaths.dPT3d(ptStart);
			pelritoMaths.dPT3d p3 = new pelritoMaths.dPT3d(ptStart);
			pelritoMaths.dPT3d p4 = new pelritoMaths.dPT3d(ptStart);
			pelritoMaths.BrgDistCalc2D(ptStart.X, ptStart.Y, dBrg - (Math.PI / 2), dWid / 2, ref p1.X, ref p1.Y);
			pelritoMaths.BrgDistCalc2D(p1.X, p1.Y, dBrg, dLen, ref p2.X, ref p2.Y);
			pelritoMaths.BrgDistCalc2D(p2.X, p2.Y, dBrg + (Math.PI / 2), dWid, ref p3.X, ref p3.Y);
			pelritoMaths.BrgDistCalc2D(ptStart.X, ptStart.Y, dBrg + (Math.PI / 2), dWid / 2, ref p4.X, ref p4.Y);
			List<pelritoMaths.dPT3d> ptsRepairExtents = new List<pelritoMaths.dPT3d>();
			ptsRepairExtents.Add(p1);
			ptsRepairExtents.Add(p2);
			ptsRepairExtents.Add(p3);
			ptsRepairExtents.Add(p4);
			return pelritoMaths.PolyLinetoWKT(ptsRepairExtents, true);
		}

		/// <summary>
		/// The lateral offset from the segment line in metres. Positive
		/// values are offside and negative values are nearside.
		/// </summary>
		private double EstimateRepairOffset(string sLane, string sLocation)
		{
			double dWPOffset = 0;
			double dLaneWidth = 3.5;
			double dShimOffset = 0;
			double dLaneLineLim1 = 1.15;
			double dLaneLineLim2 = (dLaneWidth / 2) - 0.20;
			//+ve is OffSide
			//-ve is NearSide
			sLane = sLane.Replace(" ", "");
			// With 3.5 m lanes the base offsets are: Layby and HS -3.75; Layby/CL1 and HS/CL1
			// -1.75; CL1 0; CL1/CL2 1.75; CL2 3.5; CL2/CL3 and OFFSIDE 5.25; CL3 7.0. Any other
			// lane keeps 0, the same as CL1. Because spaces are stripped first, "CL1 / CL2"
			// matches CL1/CL2.
			if (sLane.Equals("Layby")) dWPOffset = -(dLaneWidth + 0.25);
			if (sLane.Equals("HS")) dWPOffset = -(dLaneWidth + 0.25);
			if (sLane.Equals("Layby/CL1")) dWPOffset = -(dLaneWidth / 2);
			if (sLane.Equals("HS/CL1")) dWPOffset = -(dLaneWidth / 2);
			if (sLane.Equals("CL1")) dWPOffset = 0;
			if (sLane.Equals("CL1/CL2")) dWPOffset = (dLaneWidth / 2);
			if (sLane.Equals("CL2")) dWPOffset = dLaneWidth;
			if (sLane.Equals("CL2/CL3")) dWPOffset = dLaneWidth + (dLaneWidth / 2);
			if (sLane.Equals("OFFSIDE")) dWPOffset = dLaneWidth + (dLaneWidth / 2);
			if (sLane.Equals("CL3")) dWPOffset = dLaneWidth * 2;
			//edge
			if (sLocation.Equals("OS Edge")) dWPOffset += dLaneLineLim2;
			// The position adjusts the offset within the lane: OS Edge and NS Edge move it by plus
			// or minus 1.55 (half a lane less 0.20), and OSWP and NSWP by plus or minus 1.15. So
			// CL2 with NSWP gives 3.5 - 1.15 = 2.35. Positions must match exactly, spaces
			// included.
			if (sLocation.Equals("NS Edge")) dWPOffset -= dLaneLineLim2;
			if (sLocation.Equals("NSWP")) dWPOffset -= dLaneLineLim1;
			if (sLocation.Equals("OSWP")) dWPOffset += dLaneLineLim1;
			dWPOffset += dShimOffset;
			return dWPOffset;
		}

		/// <summary>
		/// Samples ptsSegment at dInterval along its length, shifted by dOffset, and appends the
		/// points to ptsTotal so that several segments join into one line.
		/// </summary>
		private void AppendSegmentsAtOffset(List<pelritoMaths.dPT3d> ptsTotal, List<pelritoMaths.dPT3d> ptsSegment, double dInterval, double dOffset)
		{
			double dSegTotal = pelritoMaths.CalcTotalLength(ptsSegment, false);
			// Only the first segment added to an empty list gets a start point, 0.01 m in; later
			// segments continue from their own first interval mark.
			if (ptsTotal.Count == 0)
			{
				ptsTotal.Add(pelritoMaths.CalcXYDownLine(ptsSegment, 0.01, dOffset));
			}
			for (double i = dInterval; i < dSegTotal; i += dInterval)
			{
				ptsTotal.Add(pelritoMaths.CalcXYDownLine(ptsSegment, i, dOffset));
			}
			// Every segment ends with a point 0.01 m before its end. For a 25 m segment at
			// interval 10 into an empty list, the points fall at 0.01, 10, 20 and 24.99.
			ptsTotal.Add(pelritoMaths.CalcXYDownLine(ptsSegment, dSegTotal - 0.01, dOffset));
		}

		/// <summary>
		/// Reads every .TXT file in the CSVs folder next to sXLS and writes them all into one JFL.
		/// That file is named from the first Scheme Name row and the current date.
		/// Without a CSVs folder, or a Scheme Name row before the first repair, it returns false.
		/// </summary>
		public bool Convert1DRepairDesignToJFL(string sXLS, ref string sTargetJFL, string sNetworkJFL)
		{
			string sCSVFolder = Path.GetDirectoryName(sXLS) + @"\CSVs";
			if (!Directory.Exists(sCSVFolder)) return false;
			// Files are processed in the order Directory.GetFiles returns them, and all rows go
			// into the one JFL opened by the first Scheme Name row.
			string[] sCSVs = Directory.GetFiles(sCSVFolder, "*.TXT");
			string[] sNetwork = File.ReadAllLines(sNetworkJFL);
			string sLastLayerItem = "";
			StreamWriter sw = null;
			string sQuoteName = "";
			string sJobID = "";
			// Set once the writer is open; later Scheme Name rows neither reopen it nor change the
			// job ID.
			bool bFirstTime = false;
			foreach (var sCSVFile in sCSVs)
			{
				string[] sCSVLines = File.ReadAllLines(sCSVFile);
				foreach (var line in sCSVLines)
				{
					string id = pelritoUtils.getCSVField(0, line, "\t");
					// Only the first Scheme Name row opens the writer. A design row that comes
					// before it has no writer to write to, and the job returns false.
					if (id.Contains("Scheme Name") && !bFirstTime)
					{
						sJobID = pelritoUtils.getCSVField(1, line, "\t");
						// The output keeps the directory of the incoming sTargetJFL but is renamed
						// <scheme>-<date>.JFL, and the new path is returned through ref. The job
						// header name has & written as %26, while the file name keeps the raw &.
						string sTimeName = sJobID + "-" + pelritoUtils.ShortReadableDate(DateTime.Now);
						sTargetJFL = Path.GetDirectoryName(sTargetJFL) + @"\" + sTimeName + ".JFL";
						sw = new StreamWriter(sTargetJFL);
						sTimeName = sTimeName.Replace("&", "%26").Trim();
						sw.WriteLine(ExportHelper.mkJobHeader(sTimeName, "1D Design", ""));

						bFirstTime = true;
					}
					else if (id.Contains("Document Ref"))
					{
						string docRef = pelritoUtils.getCSVField(1, line, "\t");
						// The subcontractor name is the second hyphen-separated part of the
						// Document Ref value. It applies only to repair rows read after it;
						// earlier rows get an empty name.
						sQuoteName = pelritoUtils.getCSVField(1, docRef, "-");
					}
					else if (id.Contains("/"))
					{
						// A row whose first field contains a slash is a repair row, with start
						// chain, lanes, position, defects, severity, comments, strategy, length
						// and width in fields 1 to 9.
						string id1 = id;
						string rd = pelritoUtils.getCSVField(1, line, "\t");
						string lanes = pelritoUtils.getCSVField(2, line, "\t").Trim();
						string position = pelritoUtils.getCSVField(3, line, "\t").Trim();
						string defects = pelritoUtils.getCSVField(4, line, "\t");
						string severity = pelritoUtils.getCSVField(5, line, "\t");
						string comments = pelritoUtils.getCSVField(6, line, "\t");
						string repStrategy = pelritoUtils.getCSVField(7, line, "\t");
						string length = pelritoUtils.getCSVField(8, line, "\t");
						string width = pelritoUtils.getCSVField(9, line, "\t");
						string nabe = pelritoUtils.getCSVField(10, line, "\t");
						// A literal backslash-n in the lanes cell separates lanes, so one row
						// becomes one feature per lane, each with its own offset and _FOID.
						lanes = lanes.Replace("\\n", ",");
						string[] sLanes = lanes.Split(',');
						foreach (var l in sLanes)
						{
							string sAlteredLane = l.Replace(" ", "");
							string uniq = "HE-1D-" + id1.Replace("/", "-") + "-" + rd + "-" + sAlteredLane.Replace("/", "-");
							if (rd.Contains("-")) rd = pelritoUtils.getCSVField(0, rd, "-");
							string sGeom = "";
							double dWidth = pelritoUtils.ToDouble(width);
							double dLength = pelritoUtils.ToDouble(length);
							string sClass = "RepairDesign";
							string sStyle = "";
							string sEndChain = "";
							double dWPOffset = EstimateRepairOffset(sAlteredLane, position);
							id1 = id1.Replace("\\n", ",");
							// Several section IDs in the first field make a line feature that
							// follows all of those sections at the lane offset, sampled every 10
							// m. Sections not found in the network are skipped, and the chainage
							// runs from 0.0 to the joined line's length.
							if (id1.Contains(","))
							{
								sClass = "RepairDesignLine";
								sStyle = "Blue,3";
								uniq = "HE-1D-" + id1.Replace("/", "-").Replace(",", "-") + "-" + sAlteredLane.Replace("/", "-");
								string[] sSegmentIDs = id1.Split(',');
								List<pelritoMaths.dPT3d> ptsTargetClassicTotal = new List<pelritoMaths.dPT3d>();

								foreach (var segment in sSegmentIDs)
								{
									string sSegment = FindNetworkSegment(segment, sNetwork, sLastLayerItem);
									if (!sSegment.Equals(""))
									{
										string surveyGeom = pelritoUtils.ExtractJSONfield("_GEOM", sSegment);
										List<pelritoMaths.dPT3d> ptsTargetClassic = new List<pelritoMaths.dPT3d>();
										pelritoMaths.WKTtoPTS(surveyGeom, ptsTargetClassic);
										AppendSegmentsAtOffset(ptsTargetClassicTotal, ptsTargetClassic, 10, dWPOffset);
									}
								}
								// A strategy containing "stud" draws the line with style Blue,11
								// instead of Blue,3.
								if (repStrategy.Contains("stud")) sStyle = "Blue,11";
								sGeom = pelritoMaths.PolyLinetoWKT(ptsTargetClassicTotal, false);
								rd = "0.0";
								sEndChain = pelritoMaths.CalcTotalLength(ptsTargetClassicTotal, false).ToString("0.0");
							}
							else if (pelritoUtils.ToDouble(rd) > 0)
							{
								sClass = "RepairDesign";
								sStyle = "Blue,1";
								double dStart = pelritoUtils.ToDouble(rd);
								string sSegment = FindNetworkSegment(id1, sNetwork, sLastLayerItem);
								if (!sSegment.Equals(""))
								{
									if (sw == null) return false;
									// The network section is written once, restyled from Blue,3 to
									// Yellow,7, before the first of a run of repairs on it. It is
									// kept as the cache for FindNetworkSegment and written again
									// only if another section came in between.
									if (!sSegment.Equals(sLastLayerItem))
									{
										sLastLayerItem = sSegment.Replace("Blue,3", "Yellow,7");
										sw.WriteLine(sLastLayerItem);
									}
									string surveyGeom = pelritoUtils.ExtractJSONfield("_GEOM", sSegment);
									List<pelritoMaths.dPT3d> ptsTargetClassic = new List<pelritoMaths.dPT3d>();
									pelritoMaths.WKTtoPTS(surveyGeom, ptsTargetClassic);
									pelritoMaths.dPT3d ptStart = pelritoMaths.CalcXYDownLine(ptsTargetClassic, dStart, dWPOffset);
									double dBrg = pelritoMaths.CalcBearingDownLine(ptsTargetClassic, dStart);
									// (trans) swaps length and width so the long side of the
									// rectangle lies across the section; the Area product is
									// unchanged by the swap.
									if (defects.Contains("(trans)"))
									{
										double dtemp = dLength;
										dLength = dWidth;
										dWidth = dtemp;
									}
									sGeom = MkRepairPoly(ptStart, dBrg, dLength, dWidth);
									// The end chain is the start plus the length after any swap;
									// for example, start 120.0 and length 4 give 124.0.
									sEndChain = (dStart + dLength).ToString("0.0");
								}
							}
							if (!sGeom.Equals(""))
							{
								if (sw == null) return false;
								string jobAttribute = "{";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("_FOID", uniq) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("_CLASS", sClass) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("_GEOM", sGeom) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("_STYLE", sStyle) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("SectionID", id1) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("start_chain", rd) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("end_chain", sEndChain) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("Area", (dWidth * dLength).ToString("0.00")) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("Depth", length) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("RepStrategy", repStrategy) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("LaneNum", sAlteredLane) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("Position", position) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("DefectType", defects) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("Comments", comments) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("SubcontractorName", sQuoteName) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("Severity", severity) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("Length", length) + ",";
								jobAttribute = jobAttribute + pelritoUtils.mkJSONpair("Width", width) + ",";
								// Trim drops the comma after the last pair, and each feature line
								// then ends with }, after its closing brace.
								jobAttribute = jobAttribute.Trim(',') + "},";
								sw.WriteLine(jobAttribute);
							}
						}
					}
				}
			}
			// If no Scheme Name row appears in any file, no writer was opened, so the result is
			// false even when there were no repair rows.
			if (sw == null) return false;
			sw.Close();
			return true;
		}

		public void SetConversionSetting(string sSetting, string sValue)
		{
			// Each flag can only be switched on, and only by the exact value True; False or any
			// other value leaves the flag as it was.
			if (sSetting.Equals("IGNOREDXFTEXT")) if (sValue.Equals("True")) _bIgnoreDXFText = true;
			if (sSetting.Equals("EXPORTTOFORMSPEC")) if (sValue.Equals("True")) _bExportToFormSpec = true;
			if (sSetting.Equals("APPENDDXFGEOMTYPE")) if (sValue.Equals("True")) _bAPPENDDXFGEOMTYPE = true;
			if (sSetting.Equals("SINGLECADLAYER")) if (sValue.Equals("True")) _bUseSingleCADLayer = true;
			if (sSetting.Equals("REMOVECSVSPACES")) if (sValue.Equals("True")) _bRemoveCSVFeildNameSpaces = true;
			if (sSetting.Equals("DUPLICATEFOID")) if (sValue.Equals("True")) _bDuplicateFOIDonImport = true;
			if (sSetting.Equals("TIDYLAYERNAME")) if (sValue.Equals("True")) _bRemove2DLayerPrefix = true;
			// IIS turns on _bDuplicateFOIDonImport and _bRemoveCSVFeildNameSpaces and uses its
			// value as the FOID prefix. A later COMPANYNAME call replaces the prefix without
			// changing the flags.
			if (sSetting.Equals("IIS"))
			{
				_bDuplicateFOIDonImport = true;
				_bRemoveCSVFeildNameSpaces = true;
				_sFoidCompanyPrefix = sValue;
			}
			if (sSetting.Equals("COMPANYNAME")) _sFoidCompanyPrefix = sValue;
		}
	}
}

namespace pelritoDesktopCoordSys
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;

	/// <summary>
	/// Plane geometry on grid coordinates. Bearings are in radians, clockwise from grid north.
	/// </summary>
	public static class pelritoMaths
	{
		public class dPT3d
		{
			public double X;
			public double Y;
			public double Z;

			public dPT3d(double x, double y, double z)
			{
				X = x;
				Y = y;
				Z = z;
			}

			public dPT3d(dPT3d pt) : this(pt.X, pt.Y, pt.Z)
			{
			}
		}

		public static void BrgDistCalc2D(double x, double y, double dBrg, double dDist, ref double x2, ref double y2)
		{
			x2 = x + (dDist * Math.Sin(dBrg));
			y2 = y + (dDist * Math.Cos(dBrg));
		}

		private static double CalcDist2D(dPT3d p1, dPT3d p2)
		{
			return Math.Sqrt(((p2.X - p1.X) * (p2.X - p1.X)) + ((p2.Y - p1.Y) * (p2.Y - p1.Y)));
		}

		private static double CalcBearing2D(dPT3d p1, dPT3d p2)
		{
			return Math.Atan2(p2.X - p1.X, p2.Y - p1.Y);
		}

		public static double CalcTotalLength(List<dPT3d> pts, bool bClosed)
		{
			double dTotal = 0;
			for (int i = 1; i < pts.Count; i++) dTotal += CalcDist2D(pts[i - 1], pts[i]);
			if (bClosed && pts.Count > 1) dTotal += CalcDist2D(pts[pts.Count - 1], pts[0]);
			return dTotal;
		}

		/// <summary>
		/// The index of the leg that holds chainage dChain, which comes back as the distance along that
		/// leg. A chainage past the end stays on the last leg.
		/// </summary>
		private static int FindLegDownLine(List<dPT3d> pts, ref double dChain)
		{
			int i = 0;
			for (; i < pts.Count - 2; i++)
			{
				double dLeg = CalcDist2D(pts[i], pts[i + 1]);
				if (dChain <= dLeg) break;
				dChain -= dLeg;
			}
			return i;
		}

		public static double CalcBearingDownLine(List<dPT3d> pts, double dChain)
		{
			int i = FindLegDownLine(pts, ref dChain);
			return CalcBearing2D(pts[i], pts[i + 1]);
		}

		/// <summary>
		/// The point at chainage dChain, moved dOffset at right angles: positive to the right of the
		/// direction of travel, negative to the left.
		/// </summary>
		public static dPT3d CalcXYDownLine(List<dPT3d> pts, double dChain, double dOffset)
		{
			int i = FindLegDownLine(pts, ref dChain);
			double dBrg = CalcBearing2D(pts[i], pts[i + 1]);
			dPT3d pt = new dPT3d(pts[i]);
			BrgDistCalc2D(pt.X, pt.Y, dBrg, dChain, ref pt.X, ref pt.Y);
			BrgDistCalc2D(pt.X, pt.Y, dBrg + (Math.PI / 2), dOffset, ref pt.X, ref pt.Y);
			return pt;
		}

		/// <summary>
		/// Appends the points of a LINESTRING, X Y or X Y Z, to pts.
		/// </summary>
		public static void WKTtoPTS(string sWKT, List<dPT3d> pts)
		{
			int iStart = sWKT.LastIndexOf('(') + 1;
			string sCoords = sWKT.Substring(iStart, sWKT.IndexOf(')') - iStart);
			foreach (string sPT in sCoords.Split(','))
			{
				string sXYZ = sPT.Trim();
				pts.Add(new dPT3d(pelritoUtils.ToDouble(pelritoUtils.getCSVField(0, sXYZ, " ")), pelritoUtils.ToDouble(pelritoUtils.getCSVField(1, sXYZ, " ")), pelritoUtils.ToDouble(pelritoUtils.getCSVField(2, sXYZ, " "))));
			}
		}

		public static string PolyLinetoWKT(List<dPT3d> pts, bool bClosed)
		{
			List<string> sPTs = pts.Select(pt => pt.X.ToString("0.###", CultureInfo.InvariantCulture) + " " + pt.Y.ToString("0.###", CultureInfo.InvariantCulture)).ToList();
			if (!bClosed) return "LINESTRING(" + string.Join(",", sPTs) + ")";
			sPTs.Add(sPTs[0]);
			return "POLYGON((" + string.Join(",", sPTs) + "))";
		}
	}
}

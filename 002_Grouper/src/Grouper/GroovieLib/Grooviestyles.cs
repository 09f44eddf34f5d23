using System;
using System.Collections;
using System.Reflection;
using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Grouper.GroovieLib {
	public class GroovieStyles {
		private ArrayList mStyles=new ArrayList();
		public ArrayList Styles {
			get { return mStyles; }
		}

		public GroovieStyles() {
			Assembly myAss=Assembly.GetExecutingAssembly();
			// Every embedded .gxl resource becomes a style; one that fails to parse is skipped
			// without any error.
			foreach(string s in myAss.GetManifestResourceNames()) {
				if(s.EndsWith(".gxl")) {
					Stream st=myAss.GetManifestResourceStream(s);
					try {
						GroovieStyle gs=GroovieStyle.CreateFromStream(st);
						mStyles.Add(gs);
					} catch(Exception) {
					} finally {
						if(st!=null) st.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Returns a GroovieStyle* based on its id, or null
		/// </summary>
		/// <param name="styleId"></param>
		/// <returns></returns>
		public GroovieStyle FindStyleById(string styleId) {
			// Returns the first match, so if two styles share an id, the later one can never be
			// found.
			GroovieStyle gs=null;
			foreach(GroovieStyle gs2 in mStyles) {
				if(gs2.Id==styleId) {
					gs=gs2;
					break;
				}
			}
			return gs;
		}

		/// <summary>
		/// Returns true if x equals y or lies strictly within 1% of y
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public static bool IsCloseTo(double x, double y) {
			if(x==y)
				return true;
			double closeness=0.01; // 1% -this is sort of a magic number
			double lowerBound=y*(1-closeness);
			double upperBound=y*(1+closeness);
			if(x<upperBound && x>lowerBound)
				return true;
			return false;
		}
	} // end class GroovieStyles
} // end namespace Grouper.GroovieLib

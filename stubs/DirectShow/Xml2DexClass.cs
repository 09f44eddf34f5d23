// Stand-in for qedit.dll's XML timeline writer (DirectShow Editing Services, stubs/DirectShow):
// writes a timeline of stubs/DirectShow/AMTimelineClass as XTL text (groups, compositions, tracks,
// clips, effects and transitions with their times in seconds and their parameters). Reading XTL
// and writing a graph file are not done.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Interop.AXExtendLib;

namespace Interop.QEditLib
{
	public class Xml2DexClass : IXml2Dex
	{
		public void WriteXML(object pTimeline, ref string pbstrXML)
		{
			StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
			XmlTextWriter xml = new XmlTextWriter(text);
			xml.Formatting = Formatting.Indented;
			Write(xml, (AMTimelineClass)pTimeline);
			xml.Flush();
			pbstrXML = text.ToString();
		}

		public void WriteXMLFile(object pTimeline, string Filename)
		{
			string xtl = "";
			WriteXML(pTimeline, ref xtl);
			File.WriteAllText(Filename, xtl, Encoding.UTF8);
		}

		static void Write(XmlTextWriter xml, AMTimelineClass timeline)
		{
			xml.WriteStartElement("timeline");
			foreach (AMTimelineGroup group in timeline.Groups)
			{
				xml.WriteStartElement("group");
				string name;
				group.GetGroupName(out name);
				xml.WriteAttributeString("name", name);
				xml.WriteAttributeString("type", group.MajorType == MEDIATYPE.Video ? "video" : "audio");
				if (group.MajorType == MEDIATYPE.Video && group.Format != null && group.Format.Length >= 48 + 16)
				{
					// VIDEOINFOHEADER: two RECTs, bit rates and frame time (48 bytes), then the bitmap header
					xml.WriteAttributeString("width", BitConverter.ToInt32(group.Format, 52).ToString());
					xml.WriteAttributeString("height", BitConverter.ToInt32(group.Format, 56).ToString());
					xml.WriteAttributeString("bitdepth", BitConverter.ToInt16(group.Format, 62).ToString());
				}
				double fps;
				group.GetOutputFPS(out fps);
				xml.WriteAttributeString("framerate", Seconds(fps));
				WriteChildren(xml, group);
				xml.WriteEndElement();
			}
			xml.WriteEndElement();
		}

		static void WriteChildren(XmlTextWriter xml, AMTimelineObj node)
		{
			foreach (AMTimelineObj effect in node.Effects)
			{
				WriteNode(xml, "effect", effect);
			}
			foreach (AMTimelineObj transition in node.Transitions)
			{
				WriteNode(xml, "transition", transition);
			}
			AMTimelineComp comp = node as AMTimelineComp;
			if (comp != null)
			{
				foreach (AMTimelineObj track in comp.VTracks)
				{
					WriteNode(xml, track is AMTimelineComp ? "composite" : "track", track);
				}
			}
			AMTimelineTrack track2 = node as AMTimelineTrack;
			if (track2 != null)
			{
				foreach (AMTimelineSrc source in track2.Sources)
				{
					WriteNode(xml, "clip", source);
				}
			}
		}

		static void WriteNode(XmlTextWriter xml, string element, AMTimelineObj node)
		{
			xml.WriteStartElement(element);
			string userName;
			node.GetUserName(out userName);
			if (userName.Length > 0)
			{
				xml.WriteAttributeString("username", userName);
			}
			if (!(node is AMTimelineComp) && !(node is AMTimelineTrack))
			{
				long start, stop;
				node.GetStartStop(out start, out stop);
				xml.WriteAttributeString("start", Seconds(start / 1e7));
				xml.WriteAttributeString("stop", Seconds(stop / 1e7));
			}
			Guid clsid;
			node.GetSubObjectGUID(out clsid);
			if (clsid != Guid.Empty)
			{
				xml.WriteAttributeString("clsid", clsid.ToString("B").ToUpper());
			}
			AMTimelineSrc source = node as AMTimelineSrc;
			if (source != null)
			{
				string src;
				source.GetMediaName(out src);
				xml.WriteAttributeString("src", src);
				double mstart, mstop;
				source.GetMediaTimes2(out mstart, out mstop);
				xml.WriteAttributeString("mstart", Seconds(mstart));
				xml.WriteAttributeString("mstop", Seconds(mstop));
				xml.WriteAttributeString("stretchmode", source.StretchMode.ToString());
				xml.WriteAttributeString("framerate", Seconds(source.DefaultFPS));
			}
			AMTimelineTrans transition = node as AMTimelineTrans;
			if (transition != null && transition.SwapInputs)
			{
				xml.WriteAttributeString("swapinputs", "1");
			}
			PropertySetterClass setter = node.PropertySetter as PropertySetterClass;
			if (setter != null)
			{
				for (int i = 0; i < setter.Params.Count; i++)
				{
					DEXTER_PARAM param = (DEXTER_PARAM)setter.Params[i];
					DEXTER_VALUE[] values = (DEXTER_VALUE[])setter.Values[i];
					xml.WriteStartElement("param");
					xml.WriteAttributeString("name", param.Name);
					xml.WriteAttributeString("value", Convert.ToString(values[0].v, CultureInfo.InvariantCulture));
					for (int v = 1; v < values.Length; v++)
					{
						xml.WriteStartElement(values[v].dwInterp == 1 ? "linear" : "at");
						xml.WriteAttributeString("time", Seconds(values[v].rt / 1e7));
						xml.WriteAttributeString("value", Convert.ToString(values[v].v, CultureInfo.InvariantCulture));
						xml.WriteEndElement();
					}
					xml.WriteEndElement();
				}
			}
			WriteChildren(xml, node);
			xml.WriteEndElement();
		}

		static string Seconds(double value)
		{
			return value.ToString("0.0######", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Throws here, whereas Xml2Dex builds a filter graph from a graph file with this call.
		/// </summary>
		public void CreateGraphFromFile(out object ppGraph, object pTimeline, string Filename) { throw new NotImplementedException(); }
		/// <summary>
		/// Throws here, whereas Xml2Dex saves the filter graph to a graph file with this call.
		/// </summary>
		public void WriteGrfFile(object pGraph, string Filename) { throw new NotImplementedException(); }
		public void ReadXMLFile(object pTimeline, string XMLName) { throw new NotImplementedException(); }
		public void Delete(object pTimeline, double dStart, double dEnd) { throw new NotImplementedException(); }
		public void WriteXMLPart(object pTimeline, double dStart, double dEnd, string Filename) { throw new NotImplementedException(); }
		public void PasteXMLFile(object pTimeline, double dStart, string Filename) { throw new NotImplementedException(); }
		public void CopyXML(object pTimeline, double dStart, double dEnd) { throw new NotImplementedException(); }
		public void PasteXML(object pTimeline, double dStart) { throw new NotImplementedException(); }
		public void Reset() { throw new NotImplementedException(); }
		public void ReadXML_NOTIMPLEMENTEDBYMICROSOFT(object pTimeline, object pxml) { throw new NotImplementedException(); }
	}
}

// Stand-in for the users web service: the SOAP 1.1 document/literal (wrapped) endpoint. It reads the
// envelope the program's SoapHttpClientProtocol proxy sends, finds the operation by the body's first
// element (and checks the SOAPAction header against it), binds the children to the operation's
// parameters with XmlSerializer members mappings built the same way the proxy builds its own, calls
// the operation on UsersServiceOperations and writes <OpResponse><OpResult/>out params...</OpResponse>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.AspNetCore.Http;

namespace UsersServiceStub
{
	public class SoapEndpoint
	{
		public const string ServiceNamespace = "http://priteren.com/";
		const string SoapEnvNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

		class Operation
		{
			public MethodInfo Method;
			public XmlSerializer RequestSerializer;
			public XmlSerializer ResponseSerializer;
			public ParameterInfo[] InParams;
			public ParameterInfo[] OutParams;
		}

		readonly UsersServiceOperations _ops;
		readonly Dictionary<string, Operation> _map = new Dictionary<string, Operation>();

		public SoapEndpoint(UsersServiceOperations ops)
		{
			_ops = ops;
			XmlReflectionImporter importer = new XmlReflectionImporter();
			List<Operation> list = new List<Operation>();
			List<XmlMapping> mappings = new List<XmlMapping>();
			foreach (MethodInfo mi in typeof(UsersServiceOperations).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (mi.GetCustomAttribute<SoapOperationAttribute>() == null)
					continue;
				ParameterInfo[] ps = mi.GetParameters();
				Operation op = new Operation();
				op.Method = mi;
				op.InParams = ps.Where(p => !p.IsOut).ToArray();
				op.OutParams = ps.Where(p => p.IsOut).ToArray();

				XmlReflectionMember[] inMembers = op.InParams.Select(p => Member(p.Name, p.ParameterType, p)).ToArray();
				List<XmlReflectionMember> outMembers = new List<XmlReflectionMember>();
				outMembers.Add(Member(mi.Name + "Result", mi.ReturnType, null));
				outMembers.AddRange(op.OutParams.Select(p => Member(p.Name, p.ParameterType.GetElementType(), p)));

				mappings.Add(importer.ImportMembersMapping(mi.Name, ServiceNamespace, inMembers, true));
				mappings.Add(importer.ImportMembersMapping(mi.Name + "Response", ServiceNamespace, outMembers.ToArray(), true));
				list.Add(op);
			}
			for (int i = 0; i < list.Count; i++)
			{
				// one mapping per call: the serializer cache keys members mappings by their member types
				// alone, so two operations with the same parameter types would collide in one call
				list[i].RequestSerializer = XmlSerializer.FromMappings(new XmlMapping[] { mappings[2 * i] })[0];
				list[i].ResponseSerializer = XmlSerializer.FromMappings(new XmlMapping[] { mappings[2 * i + 1] })[0];
				_map[list[i].Method.Name] = list[i];
			}
		}

		public IEnumerable<string> OperationNames { get { return _map.Keys.OrderBy(s => s); } }

		static XmlReflectionMember Member(string strName, Type type, ParameterInfo p)
		{
			XmlReflectionMember m = new XmlReflectionMember();
			m.MemberName = strName;
			m.MemberType = type;
			m.XmlAttributes = p != null ? new XmlAttributes(p) : new XmlAttributes();
			return m;
		}

		public async Task Handle(HttpContext ctx)
		{
			MemoryStream msIn = new MemoryStream();
			await ctx.Request.Body.CopyToAsync(msIn);
			msIn.Position = 0;

			int status;
			byte[] rgbOut;
			string strOp = null;
			try
			{
				rgbOut = Process(msIn, ctx.Request.Headers["SOAPAction"].ToString(), ctx.Connection.RemoteIpAddress, out strOp, out status);
			}
			catch (Exception e)
			{
				Log.Write("SOAP " + (strOp ?? "?") + " failed: " + e);
				rgbOut = Fault("soap:Server", "Server was unable to process request. ---> " + e.GetBaseException().Message);
				status = 500;
			}
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "text/xml; charset=utf-8";
			ctx.Response.ContentLength = rgbOut.Length;
			await ctx.Response.Body.WriteAsync(rgbOut, 0, rgbOut.Length);
		}

		byte[] Process(Stream streamIn, string strSoapAction, System.Net.IPAddress remote, out string strOp, out int status)
		{
			strOp = null;
			XmlReaderSettings rs = new XmlReaderSettings();
			rs.DtdProcessing = DtdProcessing.Prohibit;
			rs.IgnoreWhitespace = true;
			using (XmlReader reader = XmlReader.Create(streamIn, rs))
			{
				reader.MoveToContent();
				// Only a SOAP 1.1 envelope is accepted in this stub, and any other envelope
				// namespace gets a VersionMismatch fault. An ASP.NET .asmx service, by contrast,
				// accepts SOAP 1.2 envelopes as well by default.
				if (reader.LocalName != "Envelope" || reader.NamespaceURI != SoapEnvNamespace)
				{
					status = 500;
					return Fault("soap:VersionMismatch", "Possible SOAP version mismatch: Envelope namespace " + reader.NamespaceURI + " was unexpected.");
				}
				reader.ReadStartElement();
				reader.MoveToContent();
				if (reader.LocalName == "Header" && reader.NamespaceURI == SoapEnvNamespace)
				{
					reader.Skip();
					reader.MoveToContent();
				}
				if (reader.LocalName != "Body" || reader.NamespaceURI != SoapEnvNamespace || reader.IsEmptyElement)
				{
					status = 500;
					return Fault("soap:Client", "Server did not find a SOAP body.");
				}
				reader.ReadStartElement();
				reader.MoveToContent();
				strOp = reader.LocalName;
				Operation op;
				string strAction = strSoapAction.Trim().Trim('"');
				if (reader.NamespaceURI != ServiceNamespace || !_map.TryGetValue(strOp, out op)
					|| (strAction.Length > 0 && strAction != ServiceNamespace + strOp))
				{
					status = 500;
					Log.Write("SOAP unknown operation " + reader.NamespaceURI + strOp + " (SOAPAction " + strSoapAction + ")");
					return Fault("soap:Client", "Server did not recognize the value of HTTP Header SOAPAction: " + strAction + ".");
				}

				object[] inValues = (object[])op.RequestSerializer.Deserialize(reader);
				object[] args = new object[op.Method.GetParameters().Length];
				int iIn = 0;
				ParameterInfo[] ps = op.Method.GetParameters();
				for (int i = 0; i < ps.Length; i++)
				{
					if (!ps[i].IsOut)
						args[i] = (inValues != null && iIn < inValues.Length) ? inValues[iIn] : null;
					if (ps[i].IsOut || args[i] == null)
					{
						Type t = ps[i].IsOut ? ps[i].ParameterType.GetElementType() : ps[i].ParameterType;
						if (t.IsValueType && args[i] == null)
							args[i] = Activator.CreateInstance(t);
					}
					if (!ps[i].IsOut)
						iIn++;
				}

				object result;
				// All calls in this stub share one UsersServiceOperations instance and run one at
				// a time under this lock. An ASP.NET .asmx service instead creates a new service
				// object for each request, so requests can run at the same time.
				lock (_ops)
				{
					_ops.RemoteAddress = remote;
					result = op.Method.Invoke(_ops, args);
				}
				Log.Write("SOAP " + strOp + " -> " + result);

				object[] outValues = new object[1 + op.OutParams.Length];
				outValues[0] = result;
				int iOut = 1;
				for (int i = 0; i < ps.Length; i++)
					if (ps[i].IsOut)
						outValues[iOut++] = args[i];

				status = 200;
				return Envelope(w => op.ResponseSerializer.Serialize(w, outValues));
			}
		}

		static byte[] Envelope(Action<XmlWriter> body)
		{
			MemoryStream ms = new MemoryStream();
			XmlWriterSettings ws = new XmlWriterSettings();
			ws.Encoding = new UTF8Encoding(false);
			using (XmlWriter w = XmlWriter.Create(ms, ws))
			{
				w.WriteStartDocument();
				w.WriteStartElement("soap", "Envelope", SoapEnvNamespace);
				w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
				w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
				w.WriteStartElement("soap", "Body", SoapEnvNamespace);
				body(w);
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteEndDocument();
			}
			return ms.ToArray();
		}

		static byte[] Fault(string strCode, string strMessage)
		{
			return Envelope(w =>
			{
				w.WriteStartElement("soap", "Fault", SoapEnvNamespace);
				w.WriteElementString("faultcode", strCode);
				w.WriteElementString("faultstring", strMessage);
				w.WriteElementString("detail", "");
				w.WriteEndElement();
			});
		}
	}

	/// <summary>
	/// Marks a method of UsersServiceOperations as a SOAP operation of the same name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class SoapOperationAttribute : Attribute
	{
	}
}

/*
 * Base for responses that write an HTTP/1.1 status line and headers. Each typed AddHeader overload
 * turns its value into text with ToString and passes it to the string overload, which writes to
 * Headers. The status line comes from the virtual StatusCode and Status, so subclasses change it
 * by overriding those two.
 */
using System;

using Grouper.Network.UsersService;

namespace Grouper.Network {
  public class OutgoingResponse : OutgoingPacket {
    // Use this to attach headers
    public void AddHeader(string strKey, string strValue) {
      Headers.AddHeader(strKey, strValue);
    }

    public void AddHeader(string strKey, HostID idValue) {
      AddHeader(strKey, idValue.ToString());
    }

    public void AddHeader(string strKey, UserID idValue) {
      AddHeader(strKey, idValue.ToString());
    }

    public void AddHeader(string strKey, GroupID idValue) {
      AddHeader(strKey, idValue.ToString());
    }

    public void AddHeader(string strKey, bool fValue) {
      AddHeader(strKey, fValue.ToString());
    }

    public void AddHeader(string strKey, int iValue) {
      AddHeader(strKey, iValue.ToString());
    }

    public void AddHeader(string strKey, long lValue) {
      AddHeader(strKey, lValue.ToString());
    }

    public void AddHeader(string strKey, Guid guidValue) {
      AddHeader(strKey, guidValue.ToString());
    }

    protected override string CommandLine {
      get {
        // With the defaults below this yields HTTP/1.1 200 OK.
        return "HTTP/1.1 " + StatusCode + " " + Status;
      }
    }
    protected virtual int StatusCode {
      get {
        return 200;
      }
    }
    protected virtual string Status {
      get {
        return "OK";
      }
    }
  }
}

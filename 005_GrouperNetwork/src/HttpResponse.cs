/*
 * Plain HTTP response whose status code and text are fixed at construction; with no arguments it
 * stays 200 OK. It always reports KeepAlive as false.
 */
namespace Grouper.Network {
  public class HttpResponse : OutgoingResponse {
    public HttpResponse() {
    }

    public HttpResponse(int nStatus)
      : this(nStatus, null) {
    }

    public HttpResponse(int nStatus, string strStatus) {
      _nStatus = nStatus;
      // A null text becomes Unknown, so new HttpResponse(404) gives the status line HTTP/1.1 404
      // Unknown.
      if (strStatus != null)
        _strStatus = strStatus;
      else
        _strStatus = "Unknown";
    }

    private int _nStatus = 200;
    protected override int StatusCode {
      get {
        return _nStatus;
      }
    }

    private string _strStatus = "OK";
    protected override string Status {
      get {
        return _strStatus;
      }
    }

    public override bool KeepAlive {
      get {
        return false;
      }
    }
  }
}

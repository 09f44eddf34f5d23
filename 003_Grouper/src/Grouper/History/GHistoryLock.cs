/*
 * Counts as one history lock until Dispose, blocking new history items meanwhile.
 */
using System;

namespace Grouper.History
{
 public class GHistoryLock : IDisposable
 {
  protected GHistory history = null;
  private GHistoryLock(){}

  public GHistoryLock(GHistory h)
  {
   history = h;
   history.lockCount++;
  }

  public void Dispose()
  {
   history.lockCount--;
  }
 }
}

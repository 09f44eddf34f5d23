/*
 * Keeps back/forward navigation history around a current item, with two stacks for earlier and
 * later items. Recording a new item clears the forward stack, and going back or forward moves
 * current onto the opposite stack. Each change tells subscribers whether each direction is still
 * possible. While any GHistoryLock is undisposed, new items are kept only in lastRejected.
 */
using System;
using System.Collections;

namespace Grouper.History
{
 public class GHistory : IDisposable
 {
  public delegate void HistoryChangedDelegate(GHistory sender, bool canGoBack, bool canGoForward);
  private HistoryChangedDelegate historyChanged = null;
  public event HistoryChangedDelegate OnHistoryChanged
  {
   add { historyChanged += value; }
   remove { historyChanged -= value; }
  }

  protected GHistoryItem current = null;
  protected Stack backwards = new Stack();
  protected Stack forwards = new Stack();

  public int lockCount = 0;
  public GHistoryItem lastRejected = null;

  public GHistory()
  {
  }
 
  public void Dispose()
  {
   forwards.Clear();
   backwards.Clear();
   current = null;
   this.forwards = this.backwards = null;
  }

  public GHistoryLock BeginHistoryNavigate()
  {
   return new GHistoryLock(this);
  }

  protected void FireChangeEvent()
  {
   if (historyChanged != null)
    historyChanged(this, (backwards.Count > 0), (forwards.Count > 0));
  }
  public void AddHistoryItem(GHistoryItem item)
  {
   // Locks nest: each undisposed lock adds one, so recording resumes only after all are disposed.
   if (lockCount > 0)
   {
    lastRejected = item;
    return;
   }

   // A repeat of the current item changes nothing and fires no event.
   if (item.IsSameAs(current))
    return;

   forwards.Clear();
   if (current != null)
    backwards.Push(current);
   current = item;
   FireChangeEvent();
  }
  public GHistoryItem GoBack()
  {
   if (backwards.Count > 0)
   {
    if (current != null)
     forwards.Push(current);
    current = backwards.Pop() as GHistoryItem;
    FireChangeEvent();
    return current;
   }
   return null;
  }
  public GHistoryItem GoForward()
  {
   if (forwards.Count > 0)
   {
    if (current != null)
     backwards.Push(current);
    current = forwards.Pop() as GHistoryItem;
    FireChangeEvent();
    return current;
   }
   return null;
  }
 }
}

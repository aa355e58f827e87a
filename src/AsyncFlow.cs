/*
 * Runs an iterator as a Unity coroutine in which each yielded AsyncFlow tells it how to pause: for
 * whole seconds, until end of frame, or until Continue is called. After each resume the three
 * fields are reset, so the same AsyncFlow can be yielded again.
 */
using System.Collections;
using UnityEngine;

public class AsyncFlow
{
	public bool	Continued;
	public bool	WaitingForEndOfFrame;
	public int	Waiting = -1;

	public void	Continue()
	{
		this.Continued = true;
	}
	public object WaitForSeconds(int sec)
	{
		this.Waiting = sec;
		return this;
	}
	public object Wait()
	{
		this.Waiting = -1;
		return this;
	}
	public object WaitForEndOfFrame()
	{
		this.WaitingForEndOfFrame = true;
		return this;
	}
	public static void			Execute(IEnumerator task)
    {
        Coroutiner.StartCoroutine(ExecuteInternal(task));
    }

    private static IEnumerator	ExecuteInternal(IEnumerator task)
    {
        while (task.MoveNext())
        {
            // Every value the task yields must be an AsyncFlow, or this cast throws.
            var x = (AsyncFlow)task.Current;
			// Only a positive Waiting picks the timed wait, so WaitForSeconds(0) falls through to
			// the Continue branch just like Wait.
			if (x.Waiting > 0)
			{
				yield return new WaitForSeconds(x.Waiting);
			}
			else if (x.WaitingForEndOfFrame)
			{
				yield return new WaitForEndOfFrame();
			}
			else
			{
				while(!x.Continued) { yield return 0; }
			}
			x.Continued = false;
			x.Waiting = -1;
			x.WaitingForEndOfFrame = false;
        }
    }
}

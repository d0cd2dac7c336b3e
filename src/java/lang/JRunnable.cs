namespace java.lang
{
	/// <summary>
	/// Java's Runnable: the work a JThread runs.
	/// </summary>
	public interface JRunnable
	{
		void Run ();
	}
}

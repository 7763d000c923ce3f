/// <summary>
///       Sub-type of Runnable interface for use with Thread.
/// </summary>
public interface IThreadRunnable
{
   /// <summary>
   ///       Executes a command when invoked from the  <c>Thread.Dispatch</c> method.
   /// </summary>
   void Run();
} // interface IThreadRunnable

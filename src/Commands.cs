using Torrimex.Obdatra.Utilities;
using Torrimex.Obdatra.Applications.Entertainment.Command;
using System.Collections;

namespace Torrimex.Obdatra.Applications.Entertainment
{
	/// <summary>
	/// A collection of commands, ordered in the same order as they are executed
	/// </summary>
	public class Commands : System.Collections.CollectionBase
	{
		/// <summary>
		/// Create a new collection of commands
		/// </summary>
		public Commands()
			: base()
		{
		}

		/// <summary>
		/// Add a command to the bottom of the stack
		/// </summary>
		/// <param name="commandAdd">Command to add</param>
		public void  Add(EntertainmentCommand commandAdd)
		{
			// Appending keeps the list in execution order, so the first command added is the first
			// run. The same command may be added more than once.
			List.Add(commandAdd);
		}

		/// <summary>
		/// Remove a command from the stack
		/// </summary>
		/// <param name="commandRemove">Command to remove</param>
		public void Remove(EntertainmentCommand commandRemove)
		{
			// Only the first matching entry is removed; a command not in the list raises an
			// ArgumentException from CollectionBase.
			List.Remove(commandRemove);
		}
	}
}

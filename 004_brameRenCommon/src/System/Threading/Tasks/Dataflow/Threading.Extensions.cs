using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace System.Threading.Tasks.Dataflow
{
	/// <summary>
	/// Provides a set of static methods for working with Dataflow blocks.
	/// </summary>
	public static class DataflowBlockExtensions
	{
		/// <summary>
		/// Propagatates IDataflowBlock's completion (via IDataflowBlock.Complete()) to a target block when all of source blocks (Tasks of source block.Completion)
		/// have been completed.
		/// </summary>
		/// <param name="target">The block which will be shoot down when sources are completed.</param>
		/// <param name="sources">The blocks which could not be completed until they are invoked to.</param>
		/// <returns>
		/// A System.Threading.Tasks.Task that represents the completion of any tasks while shut down. Will be an already completed task, if target is NULL pointer.
		/// </returns>
		public static Task CompleteWhenAll(this IDataflowBlock target, params IDataflowBlock[] sources)
		{
			// A null target returns a finished task without touching the sources.
			if (target == null) { return CompletedTask.Default; }
			if (sources.Length == 0)
			{
				// With no sources there is nothing to wait for, so the target completes at once.
				target.Complete();

				return CompletedTask.Default;
			}

			// ContinueWhenAll waits for every source, including faulted or canceled ones. The
			// returned task is this continuation, not the target's completion.
			return Task.Factory.ContinueWhenAll(sources.Select(b => b.Completion).ToArray(), OnSourceTasksCompleted);

			void OnSourceTasksCompleted(Task[] tasks)
			{
				// All source faults are passed on together in one AggregateException. Canceled
				// sources are not faulted, so they still lead to a normal Complete.
				var faultedTaskExceptions = tasks.Where(t => t.IsFaulted).Select(t => t.Exception).ToList();

				if(faultedTaskExceptions.Count != 0) 
				{ 
					target.Fault(new AggregateException(faultedTaskExceptions));
				}
				else 
				{
					target.Complete();
				}
			}	
		}
	}
}

/*
 * Resolves operations from the Autofac lifetime scope and runs them. Caller arguments become
 * positional constructor parameters, and this executor is always added as a typed parameter for
 * any IOperationExecutor dependency.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;

namespace BelviRen.Social.Operations
{
	public class OperationExecutor : IOperationExecutor
	{
		private readonly ILifetimeScope _lifetimeScope;

		public OperationExecutor(ILifetimeScope lifetimeScope)
		{
			_lifetimeScope = lifetimeScope;
		}

		public Task StartOperation<T>(params object[] pars) where T : IAsyncOperation
		{
			return InitOperation<T>(pars).Execute();
		}

		public Task<R> StartOperation<T, R>(params object[] pars) where T: IAsyncOperationWithResult<R>
		{
			return InitOperation<T>(pars).Execute();
		}

		public T InitOperation<T>(params object[] pars) where T : IAsyncOperation
		{
			var prepOps = PrepareOperationParameters<T>(pars);

			return _lifetimeScope.Resolve<T>(prepOps);
		}

		IEnumerable<Parameter> PrepareOperationParameters<T>(IEnumerable<object> pars) where T : IAsyncOperation
		{
			int position = 0;

			// The captured counter gives indexes 0, 1, 2 in argument order; ToList runs the lambda
			// once so the numbering is fixed.
			var result = pars.Select(par => new PositionalParameter(position++, par)).Cast<Parameter>().ToList();

			result.Add(TypedParameter.From<IOperationExecutor>(this));

			return result;
		}
	}
}

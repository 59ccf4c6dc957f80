/*
 * Builds operations from the Autofac lifetime scope, passing caller arguments as positional
 * constructor parameters and always supplying this executor for an IOperationExecutor dependency;
 * the Start methods resolve an operation and immediately execute it.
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

    public OperationExecutor(
      ILifetimeScope lifetimeScope)
    {
      _lifetimeScope = lifetimeScope;
    }

    public Task StartOperation<T>(params object[] pars) where T : IAsyncOperation
    {
      return InitOperation<T>(pars).Execute();
    }

    public Task<R> StartOperation<T, R>(params object[] pars) where T : IAsyncOperationWithResult<R>
    {
      return InitOperation<T>(pars).Execute();
    }

    public T InitOperation<T>(params object[] pars) where T : IAsyncOperation
    {
      var parameters = PrepareOperationParameters<T>(pars);
      var operation = _lifetimeScope.Resolve<T>(parameters);

      return operation;
    }

    private IEnumerable<Parameter> PrepareOperationParameters<T>(IEnumerable<object> pars) where T : IAsyncOperation
    {
      int position = 0;
      // Indices follow argument order, e.g. StartOperation<ShowPersonalOfferOperation>(offer)
      // binds offer to constructor position 0; ToList runs the counter exactly once.
      var parameters =
        pars.Select(par => new PositionalParameter(position++, par))
          .Cast<Parameter>()
          .ToList();

      parameters.Add(TypedParameter.From<IOperationExecutor>(this));

      return parameters;
    }
  }
}

/*
 * Activates a personal offer for a client-side trigger, optionally gated by a caller-supplied
 * condition; the trigger is converted to its server form only when the operation runs.
 */
using System;
using System.Threading;
using BelviRen.Common.PersonalOffers;
using BelviRen.Social.Operations;

using System.Threading.Tasks;

namespace BelviRen.Common.Social.Operations.PersonalOffers
{
  internal class ActivateOfferOperation : BaseAsyncOperation
  {
    private readonly TriggerType _trigger;
    private readonly IPersonalOffersManager _personalOffersManager;
    private Func<bool> _condition;

    public ActivateOfferOperation(TriggerType trigger, IPersonalOffersManager personalOffersManager)
      : base()
    {
      _trigger = trigger;
      _personalOffersManager = personalOffersManager;
      // The default condition lets the offer activate unconditionally when no condition is set.
      _condition = () => true;
    }

    /// <summary>
    /// Returns this same instance so the condition can be chained before execution; the condition
    /// is evaluated at execution time, not when it is set.
    /// </summary>
    public IAsyncOperation SetCondition(Func<bool> condition)
    {
      _condition = condition;
      return this;
    }

    protected override async Task InternalExecute(CancellationToken token)
    {
      if (_condition())
      {
        await _personalOffersManager.ActivateOfferByTrigger(Offer.ToServerTrigger(_trigger));
      }
    }
  }
}

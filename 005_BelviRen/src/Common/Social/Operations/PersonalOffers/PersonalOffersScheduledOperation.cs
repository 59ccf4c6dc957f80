/*
 * Refreshes personal offers periodically: the configured minute period becomes the base timer
 * interval, and each tick starts a new UpdatePersonalOffersOperation through the operation
 * executor.
 */
using System;
using BelviRen.Social.Operations;

namespace BelviRen.Common.Social.Operations.PersonalOffers
{
  public class PersonalOffersScheduledOperation : BaseScheduledOperation
  {
    private readonly IOperationExecutor _operationExecutor;

    public PersonalOffersScheduledOperation(
      IOperationExecutor operationExecutor,
      PersonalOfferSchedulingConfig config)
      : base(TimeSpan.FromMinutes(config.PeriodInMinutes))
    {
      _operationExecutor = operationExecutor;
    }

    protected override async void OnTimerTick(object obj)
    {
      await _operationExecutor.StartOperation<UpdatePersonalOffersOperation>();
    }
  }
}

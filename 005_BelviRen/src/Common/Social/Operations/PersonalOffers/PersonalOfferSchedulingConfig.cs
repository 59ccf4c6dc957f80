/*
 * Reads the personal-offer refresh period in minutes from the game config once, at construction,
 * for the scheduler to use.
 */
using BelviRen.Play;
using BelviRen.Network.Utils;

namespace BelviRen.Common.Social.Operations.PersonalOffers
{
  public class PersonalOfferSchedulingConfig
  {
    public readonly int PeriodInMinutes;

    public PersonalOfferSchedulingConfig(ConfigProvider config)
    {
      var gameConfig = config.Get<GameConfig>(KnownConfigs.Config.GetDescription());
      PeriodInMinutes = gameConfig.PersonalOffersUpdatePeriod;
    }
  }
}

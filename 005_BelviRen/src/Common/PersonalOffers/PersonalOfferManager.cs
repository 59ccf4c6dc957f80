/*
 * Keeps at most one active personal offer, picked by trigger from the offers in the last server
 * response, confirmed through the payment page service and announced through events. Init must run
 * first: it binds per-user settings sections, stores the response, creates the timer whose
 * presence means "running", reloads cooldowns and restores a persisted offer. While offer creation
 * is suspended or another activation is in flight, offers are pushed onto a stack that
 * ResumeOfferCreation or CheckOffersForActivation drains. A one-second timer ends the active offer
 * and activates delayed offers whose delay has passed. Activation times and per-trigger cooldowns
 * are stored as strings so they survive restarts, and _syncLock guards the response, the timer and
 * the activating flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MetroLog;
using Pulse;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Services;
using BelviRen.Social.Settings;
using BelviRen.Social.Utils;

namespace BelviRen.Common.PersonalOffers
{    
    public class PersonalOfferManager : IPersonalOffersManager, IDisposable
    {
        private readonly ILogger _log = LogManagerFactory.DefaultLogManager.GetLogger("PersonalOfferManager");
        private readonly ISettingsManager _settingsManager;
        private readonly IPaymentPageService _paymentPageService;
        /// <summary>
        /// Replaced under _syncLock by Init, Refresh and ResetData. ResetData sets it to an empty
        /// response rather than null.
        /// </summary>
        private PersonalOfferResponse _personalOffersResponse;
        /// <summary>
        /// Non-null only between InitTimer and StopTimer; the Stopped property is simply a null
        /// check on this field.
        /// </summary>
        private GameTimer _timer;
        private readonly object _syncLock = new object();
        private TaskFactory _taskFactory;
        /// <summary>
        /// A stack, so GetOfferToActivate tries the most recently queued offer first. Push does no
        /// duplicate check.
        /// </summary>
        private readonly Stack<PersonalOffer> _activationQueue = new Stack<PersonalOffer>();
        /// <summary>
        /// Each entry's StartTime is when its delay began. The list is locked on itself rather than
        /// on _syncLock.
        /// </summary>
        private readonly List<Offer> _delayedOffers = new List<Offer>();
        /// <summary>
        /// In-memory copy of the cooldowns stored in _cooldownSection. IsCooldownActive reads only
        /// this dictionary, so values on disk count only after InitCooldown loads them.
        /// </summary>
        private readonly Dictionary<TriggerType, Cooldown> _cooldownStarts = new Dictionary<TriggerType, Cooldown>();

        private const string PersonalOfferStore = "PO";

        private const string CooldownSection = "CD";
        private const string ActiveOfferSection = "AO";

        private const string PoTypeHighestBalance = "highest_balance_coins";

        /// <summary>
        /// This field and the next are null until Init binds them to the current UserId, so any
        /// path that writes cooldowns or active offers needs Init first.
        /// </summary>
        private ISettingsSection _cooldownSection;
        private ISettingsSection _activeOfferSection;

        /// <summary>
        /// Built over the same store. Its session counts are reset by ResetData and bumped only
        /// when LogTrigger activates an offer.
        /// </summary>
        private readonly TriggerCounters _triggerCounters;

        /// <summary>
        /// Set inside _syncLock in ActivateOffer so only one validation round trip runs at a time;
        /// calls arriving meanwhile are queued instead.
        /// </summary>
        private bool _activating;

        public PersonalOfferManager(ISettingsManager settingsManager, IPaymentPageService paymentPageService)
        {
            _settingsManager = settingsManager;
            _paymentPageService = paymentPageService;

            LastRefresh = DateTime.MinValue;
            _triggerCounters = new TriggerCounters(_settingsManager.GetSettingsStore(PersonalOfferStore));
        }

        public Offer ActiveOffer { get; private set; }
        public event Action<Offer> OfferRestored;
        public event Action<Offer> OfferReceived;
        public event Action<Offer> OfferFinished;
        public event Action<Offer> OfferExpired;

        /// <summary>
        /// Does nothing when no offer is active; otherwise it raises OfferReceived again for the
        /// current offer.
        /// </summary>
        public async Task NotifyActiveOffer()
        {
            var offer = ActiveOffer;
            if (offer != null)
            {
                await OnOfferReceived(offer).ConfigureAwait(false);
            }
        }

        public bool Suspended { get; private set; }        
        public DateTime LastRefresh { get; private set; }

        /// <summary>
        /// Stops the timer before clearing state, so later ticks return early. StopActiveOffer
        /// raises OfferFinished but keeps the persisted key and starts no cooldown, so the offer
        /// can be restored by the next Init.
        /// </summary>
        public void ResetData()
        {
            _triggerCounters.ResetSession();

            StopTimer();

            _cooldownStarts.Clear();
            ValidatedOffer = null;
            
            ClearActivationQueue();            
            ClearDelayedOffers();

            StopActiveOffer();

            lock (_syncLock)
            {
                // Uses an empty response instead of null so GetPersonalOffers keeps returning an
                // empty list.
                _personalOffersResponse = new PersonalOfferResponse();
            }

            LastRefresh = DateTime.MinValue;
        }

        /// <summary>
        /// Init sets Suspended so trigger-driven activations are queued until ResumeOfferCreation
        /// is called. The queue and delayed offers are cleared first because they came from the
        /// previous response.
        /// </summary>
        public void Init(PersonalOfferResponse response)
        {
            ClearActivationQueue();            
            ClearDelayedOffers();

            var personalOfferStore = _settingsManager.GetSettingsStore(PersonalOfferStore);
            _cooldownSection = personalOfferStore.GetOrAddSection(CooldownSection + UserInfoHolder.UserId);
            _activeOfferSection = personalOfferStore.GetOrAddSection(ActiveOfferSection + UserInfoHolder.UserId);

            Suspended = true;

            // ExistPersonalOfferWithId is false for a null response or list, so the current offer
            // is finished, with its cooldown started, whenever the new response lacks its Id.
            if (ActiveOffer != null && !ExistPersonalOfferWithId(response))
            {                
                FinishActiveOffer();
            }

            lock (_syncLock)
            {
                _personalOffersResponse = response;
            }
          
            // InitTimer creates the timer only when none exists, so calling Init again keeps the
            // running timer.
            InitTimer();

            InitCooldown(TriggerType.OnOpenMainScreen);
            InitCooldown(TriggerType.OnClosePaymentPage);
            InitCooldown(TriggerType.OnNotEnoughGems);
            InitCooldown(TriggerType.OnOpenShopScreen);
            InitCooldown(TriggerType.NewCarOpenning);

            ProcessActiveOffers();
        }

        /// <summary>
        /// Before the first Init, or after ResetData or Dispose, the timer is null and a full Init
        /// runs. Otherwise only the response is swapped; the active offer, cooldowns and queue stay
        /// as they are.
        /// </summary>
        public void Refresh(PersonalOfferResponse personalOfferResponse)
        {
            if (Stopped)
            {
                Init(personalOfferResponse);
            }
            else
            {
                lock (_syncLock)
                {
                    _personalOffersResponse = personalOfferResponse;
                }
            }
        }

        private bool ExistPersonalOfferWithId(PersonalOfferResponse response)
        {
            return response != null && response.PersonalOffers != null && response.PersonalOffers.Any(po => po.Id == ActiveOffer.PersonalOffer.Id);
        }

        /// <summary>
        /// Every stored key is marked for deletion. A key survives only when its offer is missing
        /// from the response and the stored date is less than a day old. When several stored offers
        /// are still running, the one enumerated last is restored.
        /// </summary>
        private void ProcessActiveOffers()
        {
            Offer offerToProcess = null;
            var toRemove = new List<string>();
            
            using (var sizeEditor = _activeOfferSection.GetEditor())
            {
                foreach (var idPersonalOffer in sizeEditor.ListKeys())
                {
                    toRemove.Add(idPersonalOffer);
                    var po = GetPersonalOffers().FirstOrDefault(personalOffer => personalOffer.Id.ToString() == idPersonalOffer);
                    if (po != null)
                    {
                        DateTime endDate;
                        // endDate actually holds the stored activation time. Example: duration
                        // 3600 and a stored time 1800 s ago gives time plus 3600 later than now,
                        // so the offer is restored with its original start and 1800 s left.
                        if (DateTime.TryParseExact(sizeEditor.GetSafe(idPersonalOffer, string.Empty), "yyyyMMdd-HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out endDate) &&
                            endDate.AddSeconds(po.DurationInSeconds) > DateTime.Now)
                        {
                            TryUpdateValidatedOffer(po);
                            // Although this key is deleted below, ActivateInternal writes it again
                            // if the offer is restored.
                            offerToProcess = new Offer(po, endDate);
                        }
                    }
                    else
                    {
                        DateTime validationDate;
                        if (DateTime.TryParseExact(sizeEditor.GetSafe(idPersonalOffer, string.Empty), "yyyyMMdd-HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out validationDate))
                        {
                            // Keep the offer if it was validated less than a day ago. 
                            //  For some reason when the app is closed and reopened the personal offer list may not return the last POs used.
                            //  If that's the case we want to wait until the next session to invalidate a personal offer.
                            if ((DateTime.Now - validationDate).TotalDays < 1d)
                            {
                                toRemove.Remove(idPersonalOffer);
                            }
                        }
                    }
                }

                foreach (var id in toRemove)
                {
                    sizeEditor.DeleteKey(id);
                }
            }

            // Restoring uses ActivateInternal, which persists the key again and resets the
            // cooldown. It raises OfferRestored rather than OfferReceived.
            if (offerToProcess != null && ActiveOffer == null)
            {
                ActivateInternal(offerToProcess.PersonalOffer, offerToProcess.StartTime);
                OnOfferRestored(offerToProcess);
            }
        }

        /// <summary>
        /// Copies the PaymentOption from the response's ValidatedOffer only when the Ids match;
        /// otherwise the offer is left untouched.
        /// </summary>
        private void TryUpdateValidatedOffer(PersonalOffer offer)
        {
            if (_personalOffersResponse == null || _personalOffersResponse.ValidatedOffer == null ||
                _personalOffersResponse.ValidatedOffer.Id != offer.Id)
                return;

            offer.PaymentOption = _personalOffersResponse.ValidatedOffer.PaymentOption;
        }

        /// <summary>
        /// Parses the "(duration;yyyyMMdd-HHmmss)" text written by Cooldown.ToString. Example: a
        /// value of 600 followed by a valid stamp becomes Cooldown(start, 600). A missing or
        /// malformed value leaves any existing dictionary entry in place. Overflow from
        /// Convert.ToInt32 is caught and logged.
        /// </summary>
        private void InitCooldown(TriggerType trigger)
        {
            try
            {
                if (_cooldownSection.KeyExists(trigger.ToString()))
                {
                    var value = _cooldownSection.GetSafe(trigger.ToString(), string.Empty);
                    var gs = Regex.Match(value, @"\((\d+);(\d{8}\-\d{6})\)");
                    if (gs.Success)
                    {
                        var duration = Convert.ToInt32(gs.Groups[1].Value);

                        DateTime start;
                        if (!DateTime.TryParseExact(gs.Groups[2].Value, "yyyyMMdd-HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
                        {
                            return;
                        }

                        _cooldownStarts[trigger] = new Cooldown(start, duration);
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error("Error while reading cooldown from file", e);
            }
        }

        private void InitTimer()
        {
            lock (_syncLock)
            {
                if (_timer == null)
                {
                    _taskFactory = new TaskFactory();
                    // Ticks every 1000 ms; each tick runs TimerElapsed.
                    _timer = new GameTimer(timeStepInMilliSeconds: 1000, maxTimeLagInMilliSecond: 1000);
                    _timer.Elapsed += TimerElapsed;
                }
            }
        }

        /// <summary>
        /// async void, so exceptions from CheckDelayedOffersTimers are not returned to the timer.
        /// </summary>
        private async void TimerElapsed()
        {
            if (Stopped)
                return;

            CheckActiveOfferTimer();
            await CheckDelayedOffersTimers().ConfigureAwait(false);
        }

        private void CheckActiveOfferTimer()
        {
            if (Stopped)
                return;

            var activeOffer = ActiveOffer;
            if (activeOffer != null)
            {
                // Example: with DurationInSeconds 300, the offer ends on the first tick at least
                // 300 s after StartTime.
                if ((DateTime.Now - activeOffer.StartTime).TotalSeconds >= activeOffer.PersonalOffer.DurationInSeconds)
                {
                    // If the user wasn't viewing the offer and it expired trigger it as expired. 
                    if (!activeOffer.IsBeingViewed)
                    {
                        TriggerOfferExpired(activeOffer);
                    }

                    // Runs whether or not the offer was being viewed. Only the OfferExpired event
                    // depends on IsBeingViewed.
                    FinishActiveOffer();
                }
            }
        }

        public void TriggerOfferExpired(Offer offer)
        {
            OfferExpired?.Invoke(offer);
        }

        private async Task CheckDelayedOffersTimers()
        {
            if (Stopped)
                return;

            // Activates due offers one after another, awaiting each. When ActivateOffer queues an
            // offer instead, that offer has already left the delayed list.
            while (true)
            {
                var po = GetDelayedOfferToActivate();
                if (po == null)
                {
                    break;
                }

                await ActivateOffer(po).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns the first due offer in list order and removes it under the lock, so a later tick
        /// cannot pick it again. An offer with no DelayInSeconds is never due.
        /// </summary>
        private PersonalOffer GetDelayedOfferToActivate()
        {
            PersonalOffer res = null;
            lock (_delayedOffers)
            {
                Offer offerToRemove = null;
                foreach (var offer in _delayedOffers)
                {
                    var delay = offer.PersonalOffer.DelayInSeconds.HasValue ? (double?) offer.PersonalOffer.DelayInSeconds.Value : null;
                    if (delay != null && (DateTime.Now - offer.StartTime).TotalSeconds >= delay.Value)
                    {
                        res = offer.PersonalOffer;
                        offerToRemove = offer;
                        break;
                    }
                }

                if (offerToRemove != null)
                {
                    _delayedOffers.Remove(offerToRemove);
                }
            }
            return res;
        }

        /// <summary>
        /// Unlike FinishActiveOffer, this keeps the persisted key and sets no cooldown.
        /// </summary>
        private void StopActiveOffer()
        {
            var offer = ActiveOffer;
            ActiveOffer = null;

            if (offer != null)
            {
                OnOfferFinished(offer);
            }
        }

        private void FinishActiveOffer()
        {
            var offer = ActiveOffer;
            ActiveOffer = null;

            if (offer != null)
            {
                if (_activeOfferSection.KeyExists(offer.PersonalOffer.Id.ToString()))
                {
                    _activeOfferSection.DeleteKey(offer.PersonalOffer.Id.ToString());
                }

                OnOfferFinished(offer);
                // This cooldown starts now and replaces the one set at activation, which started
                // at activation time plus duration.
                ActivateCooldown(offer, DateTime.Now);
            }
        }

        /// <summary>
        /// Refused while an offer is active or the trigger is cooling down. Candidates are tried in
        /// order, and the first to activate wins. While suspended, each candidate is queued and
        /// returns false, so the loop pushes them all.
        /// </summary>
        public async Task<bool> LogTrigger(TriggerType trigger, bool ignoreSuspendedState = false)
        {
            if (ActiveOffer != null || IsCooldownActive(trigger))
            {
                return false;
            }

            var pos = GetPersonalOffers(trigger);
            foreach (var po in pos)
            {
                var activated = await ActivateOffer(po, ignoreSuspendedState).ConfigureAwait(false);
                if (activated)
                {
                    _triggerCounters.Increment(trigger);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Skips the Suspended check but still respects the active offer and the cooldown for the
        /// offer's trigger. It does not touch trigger counters.
        /// </summary>
        public async Task ActivateOfferById(string id)
        {
            if (ActiveOffer == null)
            {
                var po = GetPersonalOffer(id);
                if (po != null && !IsCooldownActive(Offer.ToTriggerEnum(po.TriggerType)))
                {
                    await ActivateOffer(po, true).ConfigureAwait(false);
                }
            }
        }

        public async Task ActivateOfferByTrigger(string subType)
        {
            await LogTrigger(Offer.ToTriggerEnum(subType), true).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs one queue step even while creation is suspended.
        /// </summary>
        public Task<bool> CheckOffersForActivation()
        {
            return CheckActivationQueue(true);
        }
        
        private bool IsAlreadyDelayed(PersonalOffer personalOffer)
        {
            lock (_delayedOffers)
            {
                return _delayedOffers.Exists(offer => offer.PersonalOffer.Id == personalOffer.Id);
            }
        }

        /// <summary>
        /// Publishes ValidatedOffer, the server-returned offer, which may differ from the one
        /// requested. When suspended and not overridden, ValidatedOffer is kept so
        /// CheckActivationQueue tries it first next time.
        /// </summary>
        private async Task<bool> TryActivateValidatedOffer(bool ignoreSuspendedState = false)
        {
            if (Stopped)
                return false;

            if(ignoreSuspendedState || !Suspended)
            {
                ActivateInternal(ValidatedOffer, DateTime.Now);
                await OnOfferReceived(ActiveOffer).ConfigureAwait(false);
                ValidatedOffer = null;
                return true;
            }

            return false;
        }

        private async Task<bool> ActivateOffer(PersonalOffer personalOffer, bool ignoreSuspendedState = false)
        {
            lock (_syncLock)
            {
                // && binds tighter than ||, so an in-flight activation queues the offer even when
                // ignoreSuspendedState is true.
                if (!ignoreSuspendedState && Suspended || _activating)
                {
                    QueueForActivation(personalOffer);
                    return false;
                }

                _activating = true;
            }

            try
            {
                return await ValidateAndTryActivate(personalOffer, ignoreSuspendedState).ConfigureAwait(false);
            }
            finally
            {
                // Runs even when validation throws, so a failure cannot block later activations.
                _activating = false;
            }
        }

        private async Task<bool> ValidateAndTryActivate(PersonalOffer personalOffer, bool ignoreSuspendedState)
        {
            var valid = await _paymentPageService.TrackPersonalOfferSafe(personalOffer).ConfigureAwait(false);
            // Overwrites any earlier ValidatedOffer; a null service result clears it and the
            // method returns false.
            ValidatedOffer = valid?.ValidatedOffer;
            if (ValidatedOffer == null)
            {
                return false;
            }

            return await TryActivateValidatedOffer(ignoreSuspendedState).ConfigureAwait(false);
        }

        private bool Stopped
        {
            get
            {
                lock (_syncLock)
                {
                    return _timer == null;
                }
            }
        }

        public PersonalOffer ValidatedOffer { get; set; }

        /// <summary>
        /// Clears pending and delayed offers, because at most one offer is shown at a time. The
        /// cooldown starts at activation time plus duration. Example: duration 300 and cooldown 600
        /// activated at T block the trigger until T+900.
        /// </summary>
        private void ActivateInternal(PersonalOffer personalOffer, DateTime activationTime)
        {
            ClearActivationQueue();
            ClearDelayedOffers();
            var offer = new Offer(personalOffer, activationTime);
            ActiveOffer = offer;
            
            _activeOfferSection.Set(personalOffer.Id.ToString(), OfferToString(activationTime));
            ActivateCooldown(ActiveOffer, activationTime.AddSeconds(personalOffer.DurationInSeconds));
        }

        /// <summary>
        /// This format must match the "yyyyMMdd-HHmmss" pattern parsed in ProcessActiveOffers and
        /// InitCooldown.
        /// </summary>
        private static string OfferToString(DateTime activationTime)
        {
            return activationTime.ToString("yyyyMMdd-HHmmss");
        }

        private void ClearDelayedOffers()
        {
            lock (_delayedOffers)
            {
                _delayedOffers.Clear();
            }
        }

        private void ClearActivationQueue()
        {
            lock (_activationQueue)
            {
                _activationQueue.Clear();
            }
        }

        private void QueueForActivation(PersonalOffer personalOffer)
        {
            lock (_activationQueue)
            {
                _activationQueue.Push(personalOffer);
            }
        }

        private bool IsQueuedForActivation(PersonalOffer personalOffer)
        {
            lock (_activationQueue)
            {
                return _activationQueue.Contains(personalOffer);
            }
        }

        private void StartDelayTimer(PersonalOffer personalOffer)
        {
            lock (_delayedOffers)
            {
                _delayedOffers.Add(new Offer(personalOffer, DateTime.Now));
            }
        }

        public void SuspendOfferCreation()
        {
            Suspended = true;
        }

        /// <summary>
        /// Clears the flag first, so the queue check it starts runs with Suspended false.
        /// </summary>
        public void ResumeOfferCreation()
        {
            Suspended = false;

            CheckActivationQueue(false);
        }

        /// <summary>
        /// Handles one item per call: nothing while an offer is active, then any pending
        /// ValidatedOffer, then one popped queued offer.
        /// </summary>
        private async Task<bool> CheckActivationQueue(bool ignoreSuspendedState)
        {
            if (ActiveOffer != null)
            {
                return false;
            }

            if (ValidatedOffer != null)
            {
                return await TryActivateValidatedOffer(ignoreSuspendedState).ConfigureAwait(false);
            }

            var po = GetOfferToActivate();

            if (po != null)
            {
                return await ActivateOffer(po, ignoreSuspendedState).ConfigureAwait(false);
            }

            return false;
        }

        private PersonalOffer GetOfferToActivate()
        {
            lock (_activationQueue)
            {
                if (_activationQueue.Count > 0)
                {
                    return _activationQueue.Pop();
                }
            }

            return null;
        }
        
        private bool IsCooldownActive(TriggerType trigger)
        {
            if (!_cooldownStarts.ContainsKey(trigger))
                return false;

            var cooldown = _cooldownStarts[trigger];
            // Inclusive, and negative when the start lies in the future. Example: Duration 600
            // with a start 600 s ago is still active.
            return (DateTime.Now - cooldown.Start).TotalSeconds <= cooldown.Duration;
        }

        /// <summary>
        /// Finishes whatever is currently ActiveOffer: it deletes the persisted key, raises
        /// OfferFinished and starts the cooldown.
        /// </summary>
        public void AcceptOffer(Offer offer)
        {
            FinishActiveOffer();
        }

        /// <summary>
        /// ToString produces exactly the text InitCooldown's regex reads back.
        /// </summary>
        private struct Cooldown
        {
            public readonly DateTime Start;
            public readonly int Duration;

            public Cooldown(DateTime start, int duration)
            {
                Start = start;
                Duration = duration;
            }

            public override string ToString()
            {
                return $"({Duration};{Start:yyyyMMdd-HHmmss})";
            }
        }

        /// <summary>
        /// Keyed by the offer's trigger, so it replaces any earlier cooldown for that trigger, in
        /// memory and on disk.
        /// </summary>
        private void ActivateCooldown(Offer offer, DateTime dateStart)
        {
            var cooldown = new Cooldown(dateStart, offer.PersonalOffer.CooldownInSeconds);
            _cooldownStarts[offer.Trigger] = cooldown;

            _cooldownSection.Set(offer.Trigger.ToString(), cooldown.ToString());
        }

        /// <summary>
        /// Handlers run synchronously on the caller's thread before the returned task completes.
        /// </summary>
        private async Task OnOfferReceived(Offer offer)
        {
            OfferReceived?.Invoke(offer);
        }

        private async Task OnOfferRestored(Offer offer)
        {
            OfferRestored?.Invoke(offer);
        }

        private void OnOfferFinished(Offer offer)
        {
            OfferFinished?.Invoke(offer);
        }

        /// <summary>
        /// Returns the response's own list under the lock, or a new empty list when there is none.
        /// </summary>
        private List<PersonalOffer> GetPersonalOffers()
        {
            lock (_syncLock)
            {
                if (_personalOffersResponse == null || _personalOffersResponse.PersonalOffers == null)
                {
                    return new List<PersonalOffer>();
                }

                return _personalOffersResponse.PersonalOffers;
            }
        }

        private List<PersonalOffer> GetPersonalOffers(string trigger)
        {
            // Example: offers with Ids 5 and 3, where only 5 has PaymentOption.Type
            // "highest_balance_coins", come back in the order 5, 3.
            return GetPersonalOffers().Where(offer => offer.TriggerType == trigger).OrderBy(offer => offer.PaymentOption.Type == PoTypeHighestBalance ? 0 : 1).ThenBy(offer => offer.Id).ToList();
        }

        private List<PersonalOffer> GetPersonalOffers(TriggerType type)
        {
            return GetPersonalOffers(Offer.ToServerTrigger(type));
        }
        
        private PersonalOffer GetPersonalOffer(string id)
        {
            return GetPersonalOffers().FirstOrDefault(offer => offer.Id.ToString() == id);            
        }
        
        public void Dispose()
        {
            StopTimer();
        }

        /// <summary>
        /// Unhooks the handler before clearing the field. Once the timer is null, Stopped is true
        /// and the timer paths and TryActivateValidatedOffer return early.
        /// </summary>
        private void StopTimer()
        {
            lock (_syncLock)
            {
                if (_timer != null)
                {
                    _timer.Elapsed -= TimerElapsed;
                    _timer = null;
                }
            }
        }
    }
}

/*
 * Sends the player's coin count for the running contest and stores the returned opponents and
 * prize in the contest-info holder. Each execution increments a static counter shared by every
 * instance and sends it as the request index. The same counter masks the coin value, and the
 * session token's Java-style hash is XORed in as well. Three opponents are requested each time.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Common.Common;
using BelviRen.Common.Contests;
using BelviRen.Network.Api.Contests.Dto;
using BelviRen.Network.Utils;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations.Contests {
    public class GetOpponentsOperation : BaseAsyncOperation {
        private readonly IContestsInfoHolder _contestsInfoHolder;
        private readonly ISessionHolder _sessionHolder;
        private readonly ContestService _contestService;

        private readonly int _coins;
        private const int OpponentCount = 3;
        private const long BaseTwoOfPower = 2;
        /// <summary>
        /// Shared across all instances and advanced only when a running contest exists.
        /// </summary>
        private static long _index;

        public GetOpponentsOperation(int coins, ISessionHolder sessionHolder, IContestsInfoHolder contestsInfoHolder, ContestService contestService) {
            _contestsInfoHolder = contestsInfoHolder;
            _contestService = contestService;
            _sessionHolder = sessionHolder;
            _coins = coins;
        }

        private long EncryptedCoins {
            get {
                // Keeps the low 32 bits of the counter with the sign bit cleared. For example,
                // index 5 with 100 coins gives 100 ^ 5 = 97.
                var rand = (int)_index & int.MaxValue;
                var cent = _coins;
                var sum = cent ^ rand;

                // BitArray lists the int's 32 bits least significant first. Concatenating them
                // yields 64 bits, so the long carries the masked value in both halves: 97 becomes
                // 97 * (2^32 + 1) = 416611827809.
                bool[] bits = new BitArray(new[] { sum }).Cast<bool>().ToArray();
                bits = bits.Concat(bits).ToArray();

                var value = GetLongValue(bits);

                return value ^ HashCodeExtensions.GetJavaHashCode(_sessionHolder.SessionToken);
            }
        }

        private long GetLongValue(bool[] bits) {
            // Bit i is weighted by 2^i and the weights are summed with LINQ's checked long Sum.
            return bits.Select(b => b ? 1 : 0).Select((multiplier, i) => multiplier * PowerOfTwo(i)).Sum();
        }

        private long PowerOfTwo(int rank) {
            if (rank == 0) return 1;
            // For rank 1 and above, 2 << (rank - 1) equals 2^rank. Rank 0 is special-cased because
            // a shift by -1 would not give 1.
            return BaseTwoOfPower << (rank - 1);
        }

        protected override async Task InternalExecute(CancellationToken token) {
            var contestService = _contestsInfoHolder.RunningContestInfo;
            if (contestService != null) {
                // Incremented before the request is built, so the index sent and the index used
                // inside EncryptedCoins are the same new value.
                _index += 1;
                var contestId = contestService.Id;

                var response = await FuncEx.Do(FuncEx.Try<OpponentsAndPrize, Exception>(FuncEx.Make<OpponentsAndPrize>(
                    () => _contestService.CollectPointsAndGetOpponents(_index, EncryptedCoins, contestId, OpponentCount))));
                // Assigned even when Value is null, which clears any earlier opponents.
                _contestsInfoHolder.OpponentsAndPrize = response.Value;
            }
        }
    }
}

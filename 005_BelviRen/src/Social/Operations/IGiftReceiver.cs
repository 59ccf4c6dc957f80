/*
 * GiftReceived passes a nullable double. RequestRecived is a Func event, so its handlers return a
 * Task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelviRen.Social.Operations
{
    public interface IGiftReceiver
    {
        event Action<double?> GiftReceived;

        event Func<List<string>, Task> RequestRecived;
    }
}

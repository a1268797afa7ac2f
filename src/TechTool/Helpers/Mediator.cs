using System;
using System.Collections.Generic;

namespace TechTool.Helpers
{
    /// <summary>
    /// Passes named messages from the Presenter to the colleagues that registered for them. The
    /// callbacks run on the notifying thread, which may be a worker thread.
    /// </summary>
    public static class Mediator
    {
        private static readonly Dictionary<string, List<Action<object>>> mColleagues = new Dictionary<string, List<Action<object>>>();

        public static void Register(string message, Action<object> callback)
        {
            lock (mColleagues)
            {
                if (!mColleagues.ContainsKey(message))
                {
                    mColleagues[message] = new List<Action<object>>();
                }
                mColleagues[message].Add(callback);
            }
        }

        public static void NotifyColleagues(string message, object args)
        {
            List<Action<object>> callbacks;
            lock (mColleagues)
            {
                if (!mColleagues.ContainsKey(message))
                {
                    return;
                }
                callbacks = new List<Action<object>>(mColleagues[message]);
            }

            foreach (Action<object> callback in callbacks)
            {
                callback(args);
            }
        }
    }
}

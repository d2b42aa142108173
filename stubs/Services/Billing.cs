// Stand-in for the app store's billing: no store here, so every purchase is answered unpaid. Only a test's
// own call may set it to answer paid.
using System;
using System.Collections.Generic;

namespace Billing
{
    public static class Store
    {
        /// <summary>Set by a test only; nothing in the program sets it.</summary>
        public static bool AnswerPaid { get; set; }

        public static readonly List<string> Requested = new List<string>();

        static Store() { UnityEngine.Host.ResetHandlers += () => { AnswerPaid = false; Requested.Clear(); }; }

        public static void Purchase(string productId, Action<bool> callback)
        {
            Requested.Add(productId);
            callback?.Invoke(AnswerPaid);
        }
    }
}

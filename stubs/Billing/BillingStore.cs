// Stand-in for the app store's billing service, which is not rebuilt here. It owns nothing and answers every
// purchase unpaid; only a test's own call to AnswerPaid may make it answer paid. Answers come on the next
// update, as a store's callbacks do.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
    public class BillingStore : MonoBehaviour
    {
        private static BillingStore s_host;
        private static bool s_paid;
        private readonly Queue<Action> m_answers = new Queue<Action>();

        /// <summary>
        /// For tests only: the purchases after this call are answered as paid, or unpaid again.
        /// </summary>
        public static void AnswerPaid(bool paid)
        {
            s_paid = paid;
        }

        public static void FetchInventory(Action<string[]> onFetched)
        {
            Answer(() => onFetched(new string[0]));
        }

        public static void Purchase(string productCode, Action<bool> onAnswered)
        {
            bool paid = s_paid;
            Answer(() =>
            {
                Debug.Log("[store] " + productCode + (paid ? " paid" : " unpaid"));
                onAnswered(paid);
            });
        }

        private static void Answer(Action answer)
        {
            if (!s_host)
            {
                s_host = new GameObject("BillingStore").AddComponent<BillingStore>();
            }
            s_host.m_answers.Enqueue(answer);
        }

        private void Update()
        {
            while (m_answers.Count > 0)
            {
                m_answers.Dequeue()();
            }
        }
    }
}

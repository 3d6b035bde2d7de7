// Stand-in for the billing SDKs (PaymentManager, IOSPaymentManager, PayConfigManager). Nothing is
// bought: a payment answers unpaid and a restore answers that nothing was restored, unless a
// test's own call sets another answer.
using System;
using UnityEngine;

public class PaymentManager
{
    public static PaymentManager instance = new PaymentManager();

    public PaymentSdk paymentSdk = new PaymentSdk();
    public bool answerPaid;

    public void StartPayment(int chargeId, int param, Action<bool, int, int> callback)
    {
        Debug.Log("billing: payment " + chargeId + (answerPaid ? " paid" : " not paid"));
        callback(answerPaid, chargeId, param);
    }
}

public class PaymentSdk
{
    public bool isHaveInternet = true;
    public bool music = true;
    public bool exitRequested;

    public bool isMusic()
    {
        return music;
    }

    public void exitGame()
    {
        Debug.Log("billing: exit game");
        exitRequested = true;
    }
}

public class IOSPaymentManager
{
    public static IOSPaymentManager instance = new IOSPaymentManager();

    public string restoredProduct;

    public void restoreCompletedTransactions(Action<bool, int, string> callback)
    {
        Debug.Log("billing: restore " + (restoredProduct ?? "nothing"));
        callback(restoredProduct != null, 0, restoredProduct);
    }
}

public static class PayConfigManager
{
    public static bool initialized;

    public static void Initialize()
    {
        initialized = true;
    }
}

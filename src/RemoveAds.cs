/*
 * Reacts to the result of an in-app purchase. On success it calls EnablePro, sets the adsremoved
 * PlayerPref to 1 and shows a thank-you message. On failure it shows a message.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class RemoveAds : MonoBehaviour {
    public MainMenu menu;

    public void OnComplete(Product product) {
        menu.EnablePro(false);

        PlayerPrefs.SetInt("adsremoved", 1);

        menu.Communique("Thank you very much for your support!");
    }

    public void OnFailure(Product product, PurchaseFailureReason reason) {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            menu.Communique("Internet Connection Required");
        } else if(reason == PurchaseFailureReason.DuplicateTransaction) {
            OnComplete(product);
        } else {
            menu.Communique("Failure: " + Main.AddSpacesToSentence(reason.ToString()));
        }
    }
}

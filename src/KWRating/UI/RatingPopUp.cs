/*
 * A pop-up with two buttons: one just closes it, the other calls GoToRateUsPage and then closes.
 */
using KWCore.UI;
using UnityEngine;

namespace KWRating.UI
{
    public class RatingPopUp : PopUpBase
    {
        public void OnNotNowPressed()
        {
            Close();
        }
        
        public void OnRatePressed()
        {
            GoToRateUsPage();
            
            Close();
        }

        private void GoToRateUsPage()
        {
        }
    }
}

/*
 * Tests four reward windows, each fetched by name from the UI controller in a fresh scene built by
 * GameTest. Each test opens a window with a mail or an offer and checks the texts it shows. It
 * then presses a button and checks the callbacks, the window state, the coins and the recorded
 * shares and store requests. CoinsMail builds the coins mail that two of the tests use.
 */
using System.Collections.Generic;
using System.Linq;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PopupTests : GameTest
    {
        /// <summary>
        /// Builds a mail with the welcome text keys and exactly one coins reward, whose amount the
        /// popup shows in its cost text.
        /// </summary>
        private static Mail CoinsMail(int coins)
        {
            var mail = new Mail { UISpriteName = "welcome", TitleTextKey = "welcome_title", MailTextKey = "welcome", ButtonTextKey = "welcome_button" };
            mail.Rewards.Add(new CoinsMailReward { Coins = coins });
            return mail;
        }

        [Fact]
        public void CoinsMailShowsItsTextsAndClosesAfterTheCoinsFly()
        {
            var popup = UIMainController.Instance.GetWindow<UIBaseMailPopup>("MailPopup");
            var answers = new List<PopupCallbackType>();
            // The callback keeps only the answer type, so the asserts can count how often and with
            // what the popup answered.
            popup.OpenMailPopup(CoinsMail(250), a => answers.Add(a.CallbackType));

            // The asserts expect translated text rather than the raw keys, and the third text
            // element stays empty for this mail.
            Assert.Equal("A letter from the garden", popup.titleTextElement.text);
            Assert.Equal("Dear Player,", popup.textElements[0].text);
            Assert.Equal("", popup.textElements[2].text);
            Assert.Equal("250", popup.costTextElement.text);
            Assert.True(popup.goCost.activeSelf);

            popup.OnContinueButtonClick();
            // The second click comes while the popup is already answering, and the next assert
            // expects it to add no second answer.
            popup.OnContinueButtonClick();
            Assert.Equal(new[] { PopupCallbackType.Accepted }, answers);
            // Accepting does not close at once: the popup stays Opened until the coins have flown,
            // which takes up to 70 frames here.
            Assert.Equal(WindowState.Opened, popup.CurrentState);
            Host.RunFrames(70);
            Assert.Equal(WindowState.Closed, popup.CurrentState);
            // The answer count is checked again so that closing itself raises no further callback.
            Assert.Single(answers);
        }

        [Fact]
        public void BoosterMailPlacesItsRewardsUnderTheirPlacements()
        {
            var mail = new Mail { TitleTextKey = "welcome_title", MailTextKey = "welcome", ButtonTextKey = "welcome_button" };
            mail.Rewards.Add(new BoosterMailReward { Type = BoosterType.Swap, amount = 2 });
            mail.Rewards.Add(new BoosterMailReward { Type = BoosterType.Hammer, amount = 1 });
            var popup = UIMainController.Instance.GetWindow<UIBoosterRewardPopup>("BoosterRewardPopup");
            popup.OpenMailPopup(mail, null);

            var items = popup.GetComponentsInChildren<UIRewardItem>();
            Assert.Equal(2, items.Length);
            // Swap is added to the mail before Hammer, but the placements list Hammer first, so
            // items must go by booster type and not by mail order.
            var placements = new[] { BoosterType.Hammer, BoosterType.Swap };
            var parents = popup.transform.Cast<Transform>().Where(t => t.name == "parent").ToList();
            foreach (var item in items)
                Assert.Equal(System.Array.IndexOf(placements, ((BoosterMailReward)item.Reward).Type), parents.IndexOf(item.transform.parent));
            Assert.Equal("2", System.Array.Find(items, i => ((BoosterMailReward)i.Reward).Type == BoosterType.Swap).amountText.text);
            Assert.False(popup.goCost.activeSelf);

            popup.OnContinueButtonClick();
            // Unlike the coins popup, the booster popup closes on the click itself.
            Assert.Equal(WindowState.Closed, popup.CurrentState);
        }

        [Fact]
        public void ChapterRewardIsSharedAndThePopupCloses()
        {
            var popup = UIMainController.Instance.GetWindow<UIChapterRewardPopup>("ChapterRewardPopup");
            var mail = CoinsMail(100);
            // SetData must come before opening, because its location name ends up in the shared
            // text "LocationCompleted:rose_garden".
            popup.SetData("rose_garden");
            popup.OpenMailPopup(mail, null);
            // Opening the chapter popup hides the game window's bottom elements, and closing it
            // through sharing shows them again.
            Assert.False(UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").BottomElementsShown);

            popup.OnShareButtonClick();
            Assert.Equal(new[] { "LocationCompleted:rose_garden" }, Facebook.Unity.FB.Shared);
            Assert.Equal(WindowState.Closed, popup.CurrentState);
            Assert.True(UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").BottomElementsShown);
        }

        [Fact]
        public void CoinsOfferIsGrantedOnlyWhenTheStoreAnswersPaid()
        {
            var offer = new SpecialOffer { productId = "coins_pack" };
            offer.RewardsList.rewards.Add(BaseReward.CreateRewardByType(RewardType.Coins, 500));
            var texts = ScriptableObject.CreateInstance<SpecialOfferSO>();
            texts.titleKey = "coins_pack_title";
            texts.descriptionKey = "coins_pack_description";
            var window = UIMainController.Instance.GetWindow<UICoinsPackSpecialOffer>("CoinsPackSpecialOffer");

            window.OpenWindow(offer, texts);
            Assert.True(GameController.Instance.SpecialOffers.WindowOpen);
            Assert.Equal("500", window.transform.Find("_coinsTextElement").GetComponent<TMPro.TMP_Text>().text);
            Assert.Equal("Bag of coins", window.transform.Find("_titleTextElement").GetComponent<TMPro.TMP_Text>().text);
            // Buying closes the offer window and asks the store for the product, but no coins are
            // given while the store has not answered paid.
            window.OnBuyButtonClick();
            Assert.False(GameController.Instance.SpecialOffers.WindowOpen);
            Assert.Equal(0, GameController.Instance.GetCoins());
            Assert.Equal(new[] { "coins_pack" }, Billing.Store.Requested);

            // With the store now answering paid, the same offer is opened and bought again, and
            // 500 coins arrive.
            Billing.Store.AnswerPaid = true;
            window.OpenWindow(offer, texts);
            window.OnBuyButtonClick();
            Assert.Equal(500, GameController.Instance.GetCoins());
        }
    }
}

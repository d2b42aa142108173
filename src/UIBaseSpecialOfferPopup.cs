/*
 * Base for special offer windows. It tells the special offers system when the window opens or
 * closes, and OpenWindow(offer, SO) stores the offer and its settings and then fills the title and
 * description through UpdateElements. Buying closes the window before using the offer.
 */
using TMPro;
using UnityEngine;

public abstract class UIBaseSpecialOfferPopup : UIBaseWindow
{
    [SerializeField]
    private TMP_Text _titleTextElement;
    [SerializeField]
    private TMP_Text _descriptionTextElement;

    protected SpecialOffer _specialOffer;
    protected SpecialOfferSO _specialOfferSO;

    public override void OpenWindow()
    {
        base.OpenWindow();

        MonoSingleton<GameController>.Instance.SpecialOffers.ReportSpecialOfferWindowStateChange(true);
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        MonoSingleton<GameController>.Instance.SpecialOffers.ReportSpecialOfferWindowStateChange(false);
    }

    public void OnBuyButtonClick()
    {
        CloseWindow();
        _specialOffer.Use();
    }

    public virtual void OpenWindow(SpecialOffer specialOffer, SpecialOfferSO specialOfferSO)
    {
        OpenWindow();

        // These are assigned after the window has opened, so offer data reaches the UI only
        // through UpdateElements.
        _specialOffer = specialOffer;
        _specialOfferSO = specialOfferSO;

        UpdateElements();
    }

    public virtual void UpdateElements()
    {
        _titleTextElement.text = _specialOfferSO.GetLocalizedTitleText();
        _descriptionTextElement.text = _specialOfferSO.GetLocalizedDescriptionText();
    }
}

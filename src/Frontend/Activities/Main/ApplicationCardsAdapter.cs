/*
 * Turns the backend's main screen elements into rows. Each element's type, judged for this
 * adapter's screen type, picks a resource id that serves as the row's item type, and
 * ProceedWithItem fills the row by that id. Clickable views carry an int id in a tag and have the
 * adapter as their listener. OnClick then routes by the view's own id to a backend handler.
 * Subclasses change the screen type, the source list, or the binding of headers and text cards
 * through the virtual members.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.UserInterface;
using BackendLibrary.Utils.i18n;
using BackendLibrary.UtilsFolder;
using Frontend.Helpers;

namespace Frontend.Activities.Main
{
    /// <summary>
    /// The main screen's sections and cards; subclasses show other lists of main screen elements.
    /// </summary>
    public class ApplicationCardsAdapter : UniversalRecyclerAdapter<IMainScreenElement>
    {
        public ApplicationCardsAdapter(object elementsPackId = null) : base(elementsPackId)
        {
        }

        public virtual ApplicationScreenType GetScreenType()
        {
            return ApplicationScreenType.MainScreen;
        }

        protected override IList<AdapterItem> GetAdapterItemList()
        {
            return ConvertToAdapterItems(LpBackend.Instance.GetMainScreenCards());
        }

        public IList<AdapterItem> ConvertToAdapterItems(List<IMainScreenElement> elements)
        {
            // The screen type goes into each element's card type, so a subclass's GetScreenType
            // changes which row an element gets.
            return elements.Select(element => new AdapterItem(element, GetItemType(element.GetScreenCardType(GetScreenType())))).ToList();
        }

        /// <summary>
        /// TextCardElement rows use billingsListItem, and every type not listed falls back to
        /// cardElement.
        /// </summary>
        private static int GetItemType(MainScreenElementType elementType)
        {
            switch (elementType)
            {
                case MainScreenElementType.ImageElement:
                    return Resource.Id.imageElement;
                case MainScreenElementType.FeedbackElement:
                    return Resource.Id.feedbackElement;
                case MainScreenElementType.SectionHeaderElement:
                    return Resource.Id.sectionHeaderElement;
                case MainScreenElementType.ChildSectionElement:
                    return Resource.Id.childSectionElement;
                case MainScreenElementType.TextElement:
                    return Resource.Id.textElement;
                case MainScreenElementType.TextCardElement:
                    return Resource.Id.billingsListItem;
                default:
                    return Resource.Id.cardElement;
            }
        }

        protected override void ProceedWithItem(AdapterViewHolder viewHolder, int itemType, IMainScreenElement element)
        {
            // The direct casts below assume the element matches its item type; a mismatched one
            // throws InvalidCastException.
            switch (itemType)
            {
                case Resource.Id.sectionHeaderElement:
                    ProceedWithSectionHeaderElement(viewHolder, element);
                    break;
                case Resource.Id.billingsListItem:
                    ProceedWithCardTextElement(viewHolder, element);
                    break;
                case Resource.Id.textElement:
                    ((TextView)viewHolder.ItemView).Text = ((SimpleTextElement)element).Text;
                    break;
                case Resource.Id.imageElement:
                    // Shows the partner image, not anything from the element.
                    LoadImageIfLoaded((ImageView)viewHolder.ItemView, LpBackend.Instance.PartnerImage);
                    break;
                case Resource.Id.feedbackElement:
                    // Both feedback buttons carry the current rating as their tag. Only the rate
                    // handler uses it, but OnClick reads the tag of every clicked view.
                    var rating = ((FeedbackMessageCard)element).CurrentRating;
                    viewHolder.FindViewById<TextView>(Resource.Id.tvFeedbackText).Text = LpBackend.Instance.CurrentFeedbackMessage.Message;
                    var rateButton = viewHolder.FindViewById<Button>(Resource.Id.btnFeedbackRate);
                    rateButton.Text = I18N.RATE;
                    SetClickable(rateButton, rating);
                    var dismissButton = viewHolder.FindViewById<Button>(Resource.Id.btnFeedbackDismiss);
                    dismissButton.Text = I18N.CLOSE;
                    SetClickable(dismissButton, rating);
                    break;
                case Resource.Id.childSectionElement:
                    var section = (ChildSection)element;
                    // When the section hides its image, the null passed here is skipped by
                    // LoadImageIfLoaded.
                    ProceedWithCardElement(viewHolder, section.HeaderText, section.NeedToShowImage ? section.HeaderImage : null, section.Id);
                    break;
                default:
                    var card = (AbstractCard)element;
                    ProceedWithCardElement(viewHolder, card.PreviewText, card.PreviewImage, card.Id);
                    break;
            }
        }

        /// <summary>
        /// The section's header, with a button on the main screen that opens a parent section in full when it has more cards than it shows.
        /// </summary>
        public virtual void ProceedWithSectionHeaderElement(AdapterViewHolder viewHolder, IMainScreenElement element)
        {
            // Header rows must be AbstractSection. Any other element leaves section null, and
            // reading HeaderText then throws NullReferenceException.
            var section = element as AbstractSection;
            viewHolder.FindViewById<TextView>(Resource.Id.tvSectionHeader).Text = section.HeaderText;

            var parentSection = section as ParentSection;
            var moreButton = viewHolder.FindViewById<Button>(Resource.Id.btnSectionAction);
            // The button shows only on the main screen and only for a parent section with hidden
            // cards: 5 cards with 3 to show give the button, while 3 with 3 hide it.
            moreButton.Visibility = GetScreenType() == ApplicationScreenType.MainScreen && parentSection != null
                && parentSection.Cards.Count > parentSection.CardsCountToShow ? ViewStates.Visible : ViewStates.Gone;
            moreButton.Text = I18N.MORE_INFO;
            // The button is tagged even when hidden, with the section id that OnClick hands to the
            // more handler.
            SetClickable(moreButton, section.Id);
        }

        /// <summary>
        /// Text cards (bills) are shown only by the screens that list them.
        /// </summary>
        public virtual void ProceedWithCardTextElement(AdapterViewHolder viewHolder, IMainScreenElement element)
        {
        }

        /// <summary>
        /// Shared by cards and child sections: sets the text, the image if loaded, and makes the
        /// whole row the click target.
        /// </summary>
        protected void ProceedWithCardElement(AdapterViewHolder viewHolder, string text, LPImage image, int id)
        {
            viewHolder.FindViewById<TextView>(Resource.Id.tvCardText).Text = text;
            LoadImageIfLoaded(viewHolder.FindViewById<ImageView>(Resource.Id.ivCardImage), image);
            SetClickable(viewHolder.ItemView, id);
        }

        private static void LoadImageIfLoaded(ImageView imageView, LPImage image)
        {
            // The view's context is cast to BaseActivity, so the list must sit in one. An unloaded
            // or null image leaves the view as it is.
            if (image != null && image.IsLoaded())
            {
                ((BaseActivity)imageView.Context).LoadLPImage(imageView, image, Consts.ImageTypesToLoad.ImageView);
            }
        }

        private void SetClickable(View view, int id)
        {
            // The id goes under a fixed tag key, and the adapter itself listens.
            view.SetTag(Resource.Id.CahcedObjectsContainerTagId, id);
            view.SetOnClickListener(this);
        }

        public override void OnClick(View v)
        {
            // Unboxing a null tag throws, so every view given this adapter as listener must be
            // tagged through SetClickable.
            var id = (int)v.GetTag(Resource.Id.CahcedObjectsContainerTagId);
            // Routing is by the clicked view's id, so card and child section rows need those ids
            // on their root views. Views with other ids do nothing.
            switch (v.Id)
            {
                case Resource.Id.cardElement:
                    LpBackend.Instance.OnClickedCardOnMainScreen(id);
                    break;
                case Resource.Id.childSectionElement:
                case Resource.Id.btnSectionAction:
                    LpBackend.Instance.OnClickedMoreButtonOnMainScreenSectionAndroid(id);
                    break;
                case Resource.Id.btnFeedbackRate:
                    LpBackend.Instance.ShowFullFeedbackMessage(id);
                    break;
                case Resource.Id.btnFeedbackDismiss:
                    LpBackend.Instance.OnClickedDismissButtonOnFeedbackMessageCard();
                    break;
            }
        }
    }
}

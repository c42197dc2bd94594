/*
 * Builds the submit-form request for the given form card. It sends the card id as card-id, plus
 * each form question that carries an answer, with its id, type and value.
 */
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;

namespace BackendLibrary.Backend.Network.Requests
{
    public class SubmitFormRequest : Request
    {
        private readonly FormCard _formCard;

        public SubmitFormRequest(FormCard formCard)
            : base("submit-form")
        {
            _formCard = formCard;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttribute("card-id", _formCard.Id);
            Writer.WriteAnswers(_formCard.FormQuestions);
            EndRequest();
        }
    }
}

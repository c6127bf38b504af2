using System.Collections;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// Gets the address of one of the server's web pages for this player (UrlWithToken), then
    /// calls back with this transaction.
    /// </summary>
    public abstract class SakashoGetURLTransaction : SakashoTransactionObject
    {
        private readonly string page;

        private readonly Hashtable parameters;

        protected SakashoGetURLTransaction(string page, Hashtable parameters, TransactionCallback callback)
        {
            this.page = page;
            this.parameters = parameters;
            this.aas = callback;
        }

        /// <summary> The page's address with the player's one-time token. </summary>
        public string UrlWithToken { get; private set; }

        protected override void SendSakashoRequest()
        {
            SakashoWebView.GetURL(page, parameters, SakashoSuccessCallback, SakashoErrorCallback);
        }

        protected override void Deserialize(string json)
        {
            UrlWithToken = ParseSakashoResponseCommon(json)["url"].ToString();
        }
    }

    public class SakashoGetOpinionURL : SakashoGetURLTransaction
    {
        public SakashoGetOpinionURL(TransactionCallback callback) : base("opinion", null, callback) { }
    }

    public class SakashoGetInformationURL : SakashoGetURLTransaction
    {
        public SakashoGetInformationURL(TransactionCallback callback) : base("information", null, callback) { }
    }

    public class SakashoGetInquiryURL : SakashoGetURLTransaction
    {
        public SakashoGetInquiryURL(TransactionCallback callback) : base("inquiry", null, callback) { }
    }

    public class SakashoGetCampaignURL : SakashoGetURLTransaction
    {
        public SakashoGetCampaignURL(TransactionCallback callback) : base("campaign", null, callback) { }
    }

    public class SakashoGetInviteCodeURL : SakashoGetURLTransaction
    {
        public SakashoGetInviteCodeURL(TransactionCallback callback) : base("invite_code", null, callback) { }
    }

    public class SakashoGetConstrainedPlayerDataURL : SakashoGetURLTransaction
    {
        public SakashoGetConstrainedPlayerDataURL(TransactionCallback callback) : base("constrained_player_data", null, callback) { }
    }

    /// <summary> The page that edits the player's data of the label ("name", ...). </summary>
    public class SakashoGetConstrainedPlayerDataEditURL : SakashoGetURLTransaction
    {
        public SakashoGetConstrainedPlayerDataEditURL(TransactionCallback callback, string label) : base("constrained_player_data_edit", new Hashtable { { "label", label } }, callback) { }
    }

    /// <summary> A page of the server's common templates (terms of use, ...), by its path. </summary>
    public class SakashoGetCommonTemplateURL : SakashoGetURLTransaction
    {
        public SakashoGetCommonTemplateURL(string path, TransactionCallback callback) : base("common_template", new Hashtable { { "path", path } }, callback) { }
    }

    /// <summary> The page of the player's balances of the currencies. </summary>
    public class SakashoGetRemainingForCurrencyIdsURL : SakashoGetURLTransaction
    {
        public SakashoGetRemainingForCurrencyIdsURL(int[] currencyIds, TransactionCallback callback) : base("remaining_for_currency_ids", new Hashtable { { "currencyIds", string.Join(",", System.Array.ConvertAll(currencyIds, id => id.ToString())) } }, callback) { }
    }
}

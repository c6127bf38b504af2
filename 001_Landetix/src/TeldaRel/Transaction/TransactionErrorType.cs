namespace TeldaRel.Transaction
{
    /// <summary> The kind of a TransactionError, as its handlers see it. </summary>
    public enum TransactionErrorType
    {
        Unknown,
        /// <summary> The game server answered with an error code. </summary>
        Sakasho,
        Timeout,
        TIMEOUT = Timeout,
        InvalidTransaction,
        ClientError,
        ServerError,
        NotSupportedDevice,
        HiddenCommand,
        DeviceChanged,
        IN_RESPONSE_HIDDEN_INFO,
        MASTER_VERSION_CHANGED,
        ASSET_VERSION_CHANGED,
    }

    /// <summary> Where the game goes after an error. </summary>
    public enum ReturnToTitleType
    {
        Default,
        None,
        Close,
        ONLY_TITLE,
        WITH_RETRY,
        QUIT,
        APPLICATION_QUIT,
    }

    /// <summary> How an error is handled before going anywhere. </summary>
    public enum ErrorHandleStrategy
    {
        Default,
        RETRY_AND_RETURN_TO_TITLE,
    }

    /// <summary> The game server's APIs, named in the errors they give. </summary>
    public enum SakashoApiCode
    {
        Unknown,
        SakashoMaster_GetMasters,
        FAILED_TO_GET_PLAYER_DATA,
        FAILED_TO_GET_PASSPHRASE,
        SHOP_PRODUCTS_GET,
        SAKASHO_SEND_PURCHASE,
        SAKASHO_RECOVER_PURCHASE,
        GET_PURCHASING_STSTUS_ERROR,
        GET_REMAINING_CURRENCY_ERROR,
        GET_LOT_PRODUCT_ERROR,
        GET_NORMAL_LOT_ITEMS_ERROR,
        GET_ITEM_SET_RECORD_NOTICE_ERROR,
        API_CODE_RECEIVE_VIRTUAL_CURRENCY_FROM_INVENTORY,
        GET_BLACK_LIST_ERROR,
        CHECK_BLACK_LIST_ERROR,
        ADD_TO_BLACK_LIST_ERROR,
        SAKASHO_PLAYER_BLACK_LIST_REMOVED,
        SAKASHO_PLAYER_BLACK_LIST_IS_ON_BLACKLIST_OF,
        CreateThread,
        CreateThreadComment,
        bbs_get_threads,
        bbs_update_thread,
        bbs_delete_thread,
        bbs_get_thread_comments,
        bbs_delete_thread_comment,
        payment_api_get_lot_box,
        payment_api_get_lot_boundary,
        product_group_get_group_products_bought_for_player,
    }
}

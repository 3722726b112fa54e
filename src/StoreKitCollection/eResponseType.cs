/*
 * Kinds of answer a StoreKitResponse carries to its callback; LANROREX_StoreKit sends six of them.
 */
namespace StoreKitCollection
{
    public enum eResponseType
    {
        productPurchaseAwaitingConfirmationEvent,
        productListReceived,
        noPendingTransactions,
        purchaseSuccessful,
        purchaseFailed,
        purchaseRefused,
        cantMakePaiement,
        noMarketFound,
        ServerCommunicationError,
        ServerCommunicationErrorBeforeConsumme
    }
}

/*
 * Bundles one store response: its type and text, a single GooglePurchase, lists of purchases and
 * SKU details, and a data string with its signature.
 */
using System.Collections.Generic;

namespace StoreKitCollection
{
    public struct StoreKitResponse
    {
        public eResponseType responseType;
        public string sResponseText;
        public GooglePurchase storeKitTransaction;
        public List<GooglePurchase> lstoreKitProductList;
        public List<GoogleSkuInfo> skus;
        public string sData;
        public string sSignature;

        /// <summary>
        /// Copies each argument into its matching field with no checks, so null lists or strings
        /// stay null.
        /// </summary>
        public StoreKitResponse(eResponseType _responseType, string _sResponseText, GooglePurchase _storeKitTransaction, List<GooglePurchase> _lstoreKitProductList, List<GoogleSkuInfo> _skus, string _sData, string _sSignature)
        {
            responseType = _responseType;
            sResponseText = _sResponseText;
            storeKitTransaction = _storeKitTransaction;
            lstoreKitProductList = _lstoreKitProductList;
            skus = _skus;
            sData = _sData;
            sSignature = _sSignature;
        }
    }
}

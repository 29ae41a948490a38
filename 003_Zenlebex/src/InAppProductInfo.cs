using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;

/// <summary>
/// Converts a Google SKU from the billing plugin into the game's product record, and
/// InAppProductList keeps those records keyed by product ID. The constructor copies ID, title,
/// description, type and the currency code. It keeps both the store's formatted price text and the
/// raw micro amount, and derives Price from the micros. The public fields below the properties are
/// not filled by this constructor. ToString prints both groups for logging.
/// </summary>
public class InAppProductInfo {
    public InAppProductInfo(GoogleSkuInfo googleSkuInfo) {
        // Each record built here is tagged as coming from Google, since this is the only
        // constructor.
        SourceType = BillingDataSourceType.Google;
        ProductID = googleSkuInfo.productId;
        Title = googleSkuInfo.title;
        Description = googleSkuInfo.description;
        Price = googleSkuInfo.priceAmountMicros / 1000000;
        FormatPrice = googleSkuInfo.price;
        PriceCurrencyCode = googleSkuInfo.priceCurrencyCode;
        // One currency unit equals 1,000,000 micros, so 2,990,000 micros means 2.99 in
        // PriceCurrencyCode.
        PriceAmountMicros = googleSkuInfo.priceAmountMicros;
        Type = googleSkuInfo.type;
    }

    public BillingDataSourceType SourceType { get; private set; } //儲值來源

    public string ProductID { get; private set; } //產品ID, 映射到DB中的GoodsID

    public string Title { get; private set; } //商品名稱

    public string Description { get; private set; } //描述

    public double Price { get; private set; } //內購的價格(謹視為貨幣識別)

    public string FormatPrice { get; private set; } //格式化貨幣價格

    public string PriceCurrencyCode { get; private set; } //格式化貨幣編碼

    public long PriceAmountMicros { get; private set; } //價格 micro * 1000 000 = 1 $
    
    public string Type { get; private set; }//由Google定義，目前有inapp與subs、

    public string CurrencySymbol;

    public string FormattedPrice;

    public string CountryCode;

    public string DownloadContentVersion;

    public bool Downloadable;

    public List<long> DownloadContentLengths;

    public override string ToString() {
        return "SourceType = " + SourceType.ToString()
        + " ProductID = " + ProductID
        + " Title = " + Title
        + " Description = " + Description
        + " Type = " + Type
        + " Price = " + Price
        + " FormatPrice = " + FormatPrice
        + " PriceCurrencyCode = " + PriceCurrencyCode
        + " PriceAmountMicros = " + PriceAmountMicros
        + " CurrencySymbol = " + CurrencySymbol
        + " FormattedPrice = " + FormattedPrice
        + " CountryCode = " + CountryCode;
    }
}



/// <summary>
/// A product ID maps to at most one record; a later update for the same ID replaces the earlier
/// one.
/// </summary>
public class InAppProductList : Dictionary<string, InAppProductInfo> {
    public InAppProductList() { }
    
    /// <summary>
    /// 輸入ProductID取得商品資訊
    /// </summary>
    public InAppProductInfo GetInAppProductInfo(string productID) {
        InAppProductInfo info = null;
        // A missing ID leaves info as null, so callers get null instead of an exception.
        TryGetValue(productID, out info);
        return info;
    }

    /// <summary>
    /// Update in app purchase item
    /// </summary>
    public bool UpdatepProductInfo(InAppProductInfo productInfo) {
        // The indexer both adds and replaces, so this always succeeds and always returns true.
        this[productInfo.ProductID] = productInfo;
        return true;
    }
}

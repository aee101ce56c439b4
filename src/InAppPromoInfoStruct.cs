using System;
using NordaVel.Structs;

/// <summary>
///  In App Promo Information 
/// </summary>
public class InAppPromoInfoStruct : InAppProductInfo
{
	private string imgUrl;
	private string actionUrl;
	private string skuId;
	private Boolean purchaseState;

	/// <summary>
	/// Initializes a new instance of the <see cref="InAppPromoInfoStruct"/> class.
	/// </summary>
	public InAppPromoInfoStruct()
	{

	}

	/// <summary>
	/// Setting Image URL of in app promo product.
	/// </summary>
	/// <param name="url">URL.</param>
	public void setImgUrl(string url)
	{
		this.imgUrl = url;
	}

	/// <summary>
	/// Gets the URL of the image of in app promo product.
	/// </summary>
	/// <returns>The image URL.</returns>
	public string getImageUrl()
	{
		return this.imgUrl;
	}

	/// <summary>
	/// Setting action URL of in app promo product.
	/// </summary>
	/// <param name="url">URL.</param>
	public void setActionUrl(string url)
	{
		this.actionUrl = url;
	}

	/// <summary>
	/// Gets the action URL of in app promo product.
	/// </summary>
	/// <returns>The action URL.</returns>
	public string getActionUrl()
	{
		return this.actionUrl;
	}

	/// <summary>
	/// Sets the sku identifier.
	/// </summary>
	/// <param name="id">The identifier.</param>
	public void setSkuId(string id)
	{
		// The sku id is stored as the product id, so getProductId returns it; the skuId field is
		// not written.
		this.setProductId(id);
	}

	/// <summary>
	/// Setting purchase state of in app promo product.
	/// </summary>
	/// <param name="currentState">If set to <c>true</c> current state.</param>
	public void setPurchaseState(Boolean currentState)
	{
		this.purchaseState = currentState;
	}

	/// <summary>
	/// Gets the purchase state if the in app Promo product.
	/// </summary>
	/// <returns><c>true</c>, if purchase state was gotten, <c>false</c> otherwise.</returns>
	public Boolean getPurchaseState()
	{
		return this.purchaseState;
	}
}

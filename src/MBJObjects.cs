// Object definitions for the MoolBadge API

using System;
using UnityEngine;

/// <summary>
/// Each class here is a plain holder whose constructor copies its arguments into the lowercase
/// public fields, with no validation, so null or empty strings pass through unchanged.
/// </summary>
public class MBJWinner
{
	public string appkey;
	public string appname;
	public string sponsorlogourl;
	public string username;
	
	public MBJWinner(string AppKey, string AppName, string SponsorLogoURL, string UserName)
	{
		appkey = AppKey;
		appname = AppName;
		sponsorlogourl = SponsorLogoURL;
		username = UserName;
	}
}

public class MBJApp
{
	public string appkey;
	public string appstoreurl;
	public string description;
	public string iconurl;
	public string name;
	public string publisher;
	public string publisherkey;
	public string publisherurl;
	
	public MBJApp(string AppKey, string AppStoreURL, string Description, string IconURL, string Name,
               string Publisher, string PublisherKey, string PublisherURL)
	{
		appkey = AppKey;
		appstoreurl = AppStoreURL;
		description = Description;
		iconurl = IconURL;
		name = Name;
		publisher = Publisher;
		publisherkey = PublisherKey;
		publisherurl = PublisherURL;
	}
}

public class MBJSponsor
{
	public string id;
	public string sponsorkey;
	
	public string name;
	public string siteurl;
	public string logourl;
	public string category;
	public string offer;
	public string geocodekey;
	
	/// <summary>
	/// Download flags for the logo texture: both start false and logo starts null, since the
	/// constructor only records logourl and never fetches it.
	/// </summary>
	public bool   logoIsDownloading = false;
	public bool   logoDownloaded = false;
	public Texture2D logo;
	
	public MBJSponsor(string ID, string SponsorKey, string Name, string SiteURL, string LogoURL,
            string Category, string Offer, string GeoCodeKey)
	{
		id = ID;
		sponsorkey = SponsorKey;
		name = Name;
		siteurl = SiteURL;
		logourl = LogoURL;
		
		category = Category;
		
		offer = Offer;
		geocodekey = GeoCodeKey;
		
		logoDownloaded = false;
		logo = null;
	}
}	

public class MBJBean
{
	public string beankey;
	public string expirationdate;
	public string game;
	public string geocodekey;
	
	public string longdescription;
	public string redeembarcodeurl;
	public string redemptionurl;
	public string redemptionvalidation;
	public string shortdescription;
	public string sponsorkey;
	
	public string sponsorlogourl;
	public string sponsorname;
	public string sponsorurl;
	public string wondate;
	/// <summary>
	/// Days until expirationdate, including the fraction, computed once in the constructor from the
	/// local clock and stored as text.
	/// </summary>
	public string days;
	
	public MBJBean(string BeanKey, string ExpirationDate, string Game,
		string GeoCodeKey, string LongDescription, string RedeemBarCodeURL,
		string RedemptionURL, string RedemptionValidation, string ShortDescription,
		string SponsorKey, string SponsorLogoURL, string SponsorName,
		string SponsorURL, string WonDate, string Days)
	{
		beankey = BeanKey;
		expirationdate = ExpirationDate;
		game = Game;
		geocodekey = GeoCodeKey;
		longdescription = LongDescription;
		redeembarcodeurl = RedeemBarCodeURL;
		redemptionurl = RedemptionURL;
		redemptionvalidation = RedemptionValidation;
		shortdescription = ShortDescription;
		sponsorkey = SponsorKey;
		
		sponsorlogourl = SponsorLogoURL;
		sponsorname = SponsorName;
		sponsorurl = SponsorURL;
		wondate = WonDate;
		
		// DateTime.Parse throws on a null or unparseable ExpirationDate, so a bad date fails the
		// whole construction; an expiry already past gives a negative span.
		TimeSpan timeLeft = DateTime.Parse(ExpirationDate) - DateTime.Now;
		// TotalDays keeps the fraction: an expiry 3 days 12 hours ahead gives "3.5", and one 6
		// hours past gives "-0.25"; the text uses the current culture's number format and is not
		// refreshed later.
		days = timeLeft.TotalDays.ToString();
	}
}

public class MBJCategory
{
	public string categorykey;
	public string name;
	
	public MBJCategory(string CategoryKey, string Name)
	{
		categorykey = CategoryKey;
		name = Name;
	}
}

public class MBJAward
{
	public string awarded;
	public string beankey;
	public string imageurl;
	public string message;
	/// <summary>
	/// Stays null after construction; only imageurl is recorded, so the texture has to be assigned
	/// separately before use.
	/// </summary>
	public Texture2D image;
	
	public MBJAward(string Awarded, string BeanKey, string ImageURL, string Message)
	{
		awarded = Awarded;
		beankey = BeanKey;
		imageurl = ImageURL;
		message = Message;
		image = null;
	}
}

/*
 * Serializable data record for one purchasable deal: a coin amount, per-store product identifiers,
 * a display price string with its numeric amount, and a separate set of one-time price fields.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Deal
{
	public int number;
	public int total;
	public int coins;
	public bool best = false;
	public bool popular = false;
	public string free = "+0%";
	public string productid = "";
	public string apple = "";
	public string google = "";
	public string facebook = "";
	public string tizen = "";
	public string macosx = "";
	public string amazon = "";
	public string samsung = "";
	public string windows = "";
	public string price;
	public float amount  = 0;
	public bool onetime = false;
	public string onetimeprice;
	public float onetimeamount;
	public string onetimefacebook = "";
	public string onetimetizen = "";
}

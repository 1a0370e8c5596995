/*
 * Serializable record of a time-limited offer: coin, ticket, energy and key amounts, a duration in
 * seconds, a day and month, per-store product identifiers, and display value and price strings
 * with a numeric amount.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TimeDeal
{
	public string desc = "Deal";
	public string discount = "80%";
	public int coins = 900;
	public int tickets = 100;
	public int energy = 40;
	public int keys = 40;
	public string localization = "";
	public double time = 60 * 60; // 1h
	public int day = 1;
	public int month = 1;
	public string productid = "";
	public string apple = "";
	public string google = "";
	public string facebook = "";
	public string tizen = "";
	public string macosx = "";
	public string amazon = "";
	public string samsung = "";
	public string windows = "";
	public string value = "$35";
	public string price = "$6,99";
	public float	amount  = 6.99f;
}

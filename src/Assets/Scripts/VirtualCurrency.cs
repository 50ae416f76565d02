using UnityEngine;

// A wallet kept in PlayerPrefs under its name and id (VirtualCurrencyManager: "Meeds" 101, "Celests" 102).
public class VirtualCurrency
{
	private string _key;

	public VirtualCurrency(string name, int id)
	{
		// Example: "Meeds", 101 gives "VirtualCurrency_Meeds_101". Changing the name or id leaves
		// saved balances under the old key.
		_key = "VirtualCurrency_" + name + "_" + id;
	}

	public int VALUE
	{
		// A wallet never saved reads as 0.
		get { return PlayerPrefs.GetInt(_key, 0); }
	}

	// False, and nothing spent, when the wallet would go below zero.
	public bool Spend(int amount)
	{
		// Example: balance 150 with amount 200 returns false and leaves 150.
		if(VALUE - amount < 0)
			return false;
		Save(VALUE - amount);
		return true;
	}

	// False when there is nothing to add.
	public bool Reward(int amount)
	{
		if(amount <= 0)
			return false;
		Save(VALUE + amount);
		return true;
	}

	private void Save(int value)
	{
		PlayerPrefs.SetInt(_key, value);
		PlayerPrefs.Save();
	}
}

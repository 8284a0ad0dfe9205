/*
 * Represents in-game amounts: Money is a single value tagged with a Currency, built directly or
 * parsed from a currency code, while MyMoney holds a balance of Coins and Diamonds only. The
 * MyMoney operators add or subtract a Money, or subtract another MyMoney, into a new MyMoney and
 * leave both operands unchanged. They also compare a Money price against the balance in its own
 * currency. Amounts in Treasures, Stars or MultiplayerGames pass through the arithmetic without
 * changing anything and make every comparison false.
 */
using UnityEngine;

namespace Assets
{
	public class Money
	{
		public Money(Currency currency, int value)
		{
			Currency = currency;
			Value = value;
		}

		public Currency Currency { get; set; }
		public int Value { get; set; }

		/// <summary>
		/// Expects a code and a number joined by an underscore: "G_250" gives 250 Coins and "D_5"
		/// gives 5 Diamonds. Only G and D are recognised here, so any other code, or a string with
		/// no underscore, yields null. An unparsable number leaves value at 0, so "G_x" gives 0
		/// Coins.
		/// </summary>
		internal static Money Parse(string money)
		{
			var split = money.Split ('_');
			if (split.Length < 2) {
				return null;
			}
			int value = 0;
			int.TryParse (split [1], out value);
			if (split [0] == "G") {
				return new Money (Currency.Coins, value);
			} else if (split [0] == "D") {
				return new Money (Currency.Diamonds, value);
			}
			return null;
		}

		/// <summary>
		/// Maps the one-letter codes G, D, T, S and M to the five currencies; any other code
		/// returns null.
		/// </summary>
		internal static Money Parse(int value, string currency)
		{
            if (currency == "G")
            {
                return new Money(Currency.Coins, value);
            }
            else if (currency == "D")
            {
                return new Money(Currency.Diamonds, value);
            }
            else if (currency == "T")
            {
                return new Money(Currency.Treasures, value);
            }
            else if (currency == "S")
            {
                return new Money(Currency.Stars, value);
            }
            else if (currency == "M")
            {
                return new Money(Currency.MultiplayerGames, value);
            }
            return null;
		}
	}

	public class MyMoney
	{	
		public MyMoney() {}

		public int Coins { get; set; }
		public int Diamonds { get; set; }

		public static MyMoney operator - (MyMoney money1, MyMoney money2)
		{
			MyMoney resultMoney = new MyMoney ();
			resultMoney.Coins = money1.Coins - money2.Coins;	
			resultMoney.Diamonds = money1.Diamonds - money2.Diamonds;	
			return resultMoney;
		}

		public static MyMoney operator - (MyMoney money1, Money money2)
		{
			MyMoney resultMoney = new MyMoney ();
			resultMoney.Coins = money1.Coins;
			resultMoney.Diamonds = money1.Diamonds;	

			if (money2.Currency == Currency.Coins) {
			    resultMoney.Coins -= money2.Value;
			} else if (money2.Currency == Currency.Diamonds) {
				resultMoney.Diamonds -= money2.Value;
			}	
			return resultMoney;
		}

		public static MyMoney operator + (MyMoney money1, Money money2)
		{
			MyMoney resultMoney = new MyMoney ();
			resultMoney.Coins = money1.Coins;
			resultMoney.Diamonds = money1.Diamonds;	

			if (money2.Currency == Currency.Coins) {
				resultMoney.Coins += money2.Value;
			} else if (money2.Currency == Currency.Diamonds) {
				resultMoney.Diamonds += money2.Value;
			}	
			return resultMoney;
		}

		/// <summary>
		/// Each comparison holds only when the price is in Coins or Diamonds and its value compares
		/// that way with the matching balance. For example, 100 Coins &lt;= a balance of 150 Coins
		/// is true.
		/// </summary>
		public static bool operator <= (Money money, MyMoney myMoney)
		{
			if ((money.Currency == Currency.Coins && money.Value <= myMoney.Coins) ||
				(money.Currency == Currency.Diamonds && money.Value <= myMoney.Diamonds)) {
				return true;
			}
			return false;
		}

		public static bool operator >= (Money money, MyMoney myMoney)
		{
			if ((money.Currency == Currency.Coins && money.Value >= myMoney.Coins) ||
				(money.Currency == Currency.Diamonds && money.Value >= myMoney.Diamonds)) {
				return true;
			}
			return false;
		}

		public static bool operator < (Money money, MyMoney myMoney)
		{
			if ((money.Currency == Currency.Coins && money.Value < myMoney.Coins) ||
				(money.Currency == Currency.Diamonds && money.Value < myMoney.Diamonds)) {
				return true;
			}
			return false;
		}

		public static bool operator > (Money money, MyMoney myMoney)
		{
			if ((money.Currency == Currency.Coins && money.Value > myMoney.Coins) ||
				(money.Currency == Currency.Diamonds && money.Value > myMoney.Diamonds)) {
				return true;
			}
			return false;
		}
	}
}

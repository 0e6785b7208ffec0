/*
 * Star currency, stored under the key "Currency_Star" and loaded when it is constructed.
 */
namespace DalraVo.Currency
{
	public class StarCurrency : Currency
	{
		private const string CURRENCY_NAME = "Star";
		private const string CURRENCY_ID = "Star";

		public StarCurrency()
		{
			Init(CURRENCY_NAME, CURRENCY_ID);
		}
	}
}

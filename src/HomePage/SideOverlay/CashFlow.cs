using APIJSON.FINANCES;
using UnityEngine;
using static AM; // AM is the API root class

namespace HomePage.SideOverlay
{
	// The cash-flow page of the home page's left drawer: yesterday's, today's and tomorrow's turnover, flight costs,
	// marketing, loans, buying and selling, other and total, as the server counts them (finance/cashFlow).
	public class CashFlow : SideOverlay
	{
		public static CashFlow Instance;

		public CashFlowColumn Yesterday;
		public CashFlowColumn Today;
		public CashFlowColumn Tomorrow;

		private void Awake()
		{
			if (Instance == null) Instance = this;
		}

		private void Start()
		{
			API.Finance.OnCashFlowRequestFinished += OnCashFlowRequestFinished;
		}

		private void OnDestroy()
		{
			API.Finance.OnCashFlowRequestFinished -= OnCashFlowRequestFinished;
			API.User.OnBadConnection -= HandleOnBadConnection;
		}

		public override void Display()
		{
			base.Display();
			RequestCashFlow();
		}

		private void RequestCashFlow()
		{
			API.User.OnBadConnection -= HandleOnBadConnection;
			API.User.OnBadConnection += HandleOnBadConnection;
			API.Finance.RequestCashFlow();
		}

		private void OnCashFlowRequestFinished(string json)
		{
			API.User.OnBadConnection -= HandleOnBadConnection;
			CashFlowResult result = JsonUtility.FromJson<CashFlowResult>(json);
			if (result.status == 0)
			{
				ErrorPopup.DisplayErrorFromServer(result);
				Close();
				return;
			}

			Yesterday.Init(result.cashFlow.yesterday);
			Today.Init(result.cashFlow.today);
			Tomorrow.Init(result.cashFlow.tomorrow);
		}

		private void HandleOnBadConnection()
		{
			API.User.OnBadConnection -= HandleOnBadConnection;
			ErrorPopup.DisplayConnectionError(RequestCashFlow);
		}
	}
}

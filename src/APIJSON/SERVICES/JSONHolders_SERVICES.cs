/*
 * Serializable holders for the services dashboard: the result wraps a dashboard holding total
 * bonuses (title, subtitle and a characteristic list) plus the list of service categories.
 */
using System;
using UnityEngine;
// using API_AM_GLOBAL;

namespace APIJSON.SERVICES
{
	[Serializable]
	public class ServicesDashboardResult : APIJSON.GLOBAL.BaseMessage
	{
        public ServicesDashboard servicesDashboard;
    }

    [Serializable]
    public class ServicesDashboard
    {
        public TotalBonuses totalBonuses;
        public ServiceCategory[] serviceCategoryList;
    }

    [Serializable]
    public class TotalBonuses
    {
        public string title;
        public string subTitle;
        public Carac[] caracList;
    }
}

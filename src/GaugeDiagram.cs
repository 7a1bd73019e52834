/*
 * Turns a set of values into stacked gauges. Each gauge's fill is the running share of the total
 * up to and including that gauge, sent to its UIGauge as a 0–100 percentage. Both SetGaugeValues
 * overloads store the new values, and the second also stores labels, before recomputing every
 * fill.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class GaugeDiagram : MonoBehaviour 
{
	[System.Serializable]
	public class Gauge
	{
		public string name;
		public UIGauge UIGauge;
		public float value;
        
        public void SetString(string str = null)
        {
            this.UIGauge.SetString(str);
        }
	}
	
	public Gauge[] gauges;

	[ContextMenu("Execute")]
	public void setGauges()
	{
		float total = GetTotal();
		// A zero total is replaced by 1 so the division can't fail. The fills then become raw sums
		// times 100 and depend on UIGauge clamping them.
		if (total == 0f)
		{
			total = 1f;
		}

		for (int i = 0; i < gauges.Length; i++)
		{
			float  value = gauges[i].value / total;
	
			// Adds the shares of all earlier gauges, so values 2, 3 and 5 give fills of 20, 50 and
			// 100.
			for (int j = 0; j < i; j++)
			{
				value += gauges[j].value / total;
			}

			gauges[i].UIGauge.SetGaugeFill(value * 100);
		}
	}

	private float GetTotal()
	{
		return gauges.Sum(gauge => gauge.value);
	}

	public void SetGaugeValues(float[] values)
	{
		// If the count doesn't match, nothing changes and no fill is recomputed.
		if (values.Length != gauges.Length)
		{
			return;
		}
    
		for (var i = 0; i < gauges.Length; i++)
		{
			gauges[i].value = values[i];
		}

		setGauges();
	}
    
    public void SetGaugeValues(List<KeyValuePair<float,string>> values)
    {
        if (values.Count != gauges.Length)
        {
            return;
        }
        
        for (var i = 0; i < gauges.Length; i++)
        {
            gauges[i].value = values[i].Key;
            gauges[i].SetString(values[i].Value);
        }

        setGauges();
    }
}

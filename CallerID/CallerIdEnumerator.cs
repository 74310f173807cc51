/*
 * Builds the choices for the "Modem" setting: a "No modem" entry whose value is int.MaxValue, the
 * value CallerID treats as no device, then one entry per device that the COM caller-ID object
 * reports.
 */
using System;
using System.Collections;
using RalnoVia.Configuration;

namespace RalnoVia.Plugins.CallerIDModule
{
	public class CallerIdEnumerator : IEnumerable
	{
		private ArrayList _items;
		
		public CallerIdEnumerator()
		{
			_items = new ArrayList();
			_items.Add(new SettingValue("No modem", int.MaxValue.ToString()));

			SSCOMTapiLib.SSCallerIDClass cid = new SSCOMTapiLib.SSCallerIDClass();
			Array deviceArray;
			cid.GetDevices (out deviceArray);

			// The elements have a form like this
			// (device name, active line name)

			for (int devInd = 0; devInd < deviceArray.GetLength(1); devInd++)
			{
				
				string deviceName = (String)deviceArray.GetValue (0, devInd);
				string lineName   = (String)deviceArray.GetValue(1, devInd);
				string displayName = deviceName + " - " + lineName;
				
				// The value is the column index, which CallerID parses and passes to Initialize.
				_items.Add(new SettingValue(displayName, devInd.ToString()));
			}
			if (System.Runtime.InteropServices.Marshal.IsComObject(cid))
				System.Runtime.InteropServices.Marshal.ReleaseComObject(cid);
			cid = null;
		}	
		public IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}
}

/*
 * Holds one poll's answer: the poll name is fixed at construction, while the selection index and
 * free-text message are set afterwards through the two setters and read back as properties.
 */
using System;
using UnityEngine;
using Common.Utility;

namespace CastleLife.View
{
	public class PollData:IDisposable
	{
		public int Selection{ get; private set; }
		
		public string Message{ get; private set; }
		
		public string PollName{ get; private set; }
		
		
		public PollData(string pollName)
		{
			PollName = pollName;
		}
		
		
		public void Dispose()
		{
		}
		
		
		public void setSelection(int selection)
		{
			Selection = selection;
		}
		
		
		public void setMessage(string message)
		{
			Message = message;
		}
	}
}

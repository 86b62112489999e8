/*
 * Records a screenshot shared during a session by its URI; JsonSessionSharedScreenshot converts it
 * for storage.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Session
{
	public class SessionSharedScreenshot
	{
		public SessionSharedScreenshot(string uri)
		{
			Uri = uri;
		}

		public string Uri { get; set; }
	}
}

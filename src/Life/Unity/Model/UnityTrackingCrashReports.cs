/*
 * Declares a crash-report type whose constructor accepts its settings but keeps none of them.
 */
using System;
using UnityEngine;

namespace Life.Unity.Model {
	
	public sealed class UnityTrackingCrashReports {

		public UnityTrackingCrashReports(Uri reportUri, string appName, string appVersion, string deviceId, string userId, int maxReports)
		{
		}
	}
}

/*
 * Runs a Parse cloud function from a coroutine. When the coroutine ends, errorCode is "Success" and
 * Result holds the function's answer, or errorCode names the failure (the ParseException code, else
 * the error message) and Result is empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;
using UnityEngine;

public static class ParseCloudManager
{
	public static string errorCode = string.Empty;
	public static Dictionary<string, object> Result = new Dictionary<string, object>();

	public static IEnumerator CloudCode(string functionName, IDictionary<string, object> parameters)
	{
		Task<IDictionary<string, object>> call = ParseCloud.CallFunctionAsync<IDictionary<string, object>>(functionName, parameters);
		yield return new WaitUntil(() => call.IsCompleted);

		if (call.Exception != null)
		{
			System.Exception error = call.Exception.GetBaseException();
			ParseException parseError = error as ParseException;
			errorCode = parseError != null ? parseError.Code.ToString() : error.Message;
			Result = new Dictionary<string, object>();
			Debug.Log("Cloud function " + functionName + " failed: " + error.Message);
		}
		else
		{
			errorCode = "Success";
			Result = call.Result != null ? new Dictionary<string, object>(call.Result) : new Dictionary<string, object>();
		}
	}
}

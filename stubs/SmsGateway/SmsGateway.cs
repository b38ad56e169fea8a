// Stand-in for the SMS gateways the game posts to by URL (YunPian's single_send and TextLocal's send): a small
// working replacement on this machine. It is registered with UnityEngine.Web for the gateways' hosts (Hosts:
// the default names, or the setting SMS_GATEWAY_HOSTS, a comma list), so no request leaves the machine. Each
// message it accepts is appended to the outbox file (<persistentDataPath>/sms_outbox.txt, one "number<TAB>text"
// line) for a tester to read, and it answers in the gateway's own reply form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json.Linq;

namespace SmsGateway
{
	public static class Outbox
	{
		public static readonly string[] Hosts = (Environment.GetEnvironmentVariable("SMS_GATEWAY_HOSTS") ?? "sms.yunpian.com,api.textlocal.in").Split(',');
		static long sent;

		public static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "sms_outbox.txt"); } }

		[ModuleInitializer]
		internal static void Register()
		{
			foreach (string host in Hosts) UnityEngine.Web.Handle(host.Trim(), Answer);
		}

		/// <summary>A send request: YunPian's fields are mobile and text, TextLocal's numbers and message.</summary>
		static (int, byte[]) Answer(string method, Uri url, Dictionary<string, string> form)
		{
			bool yunpian = url.AbsolutePath.EndsWith(".json");
			string number, text;
			form.TryGetValue(yunpian ? "mobile" : "numbers", out number);
			form.TryGetValue(yunpian ? "text" : "message", out text);
			JObject reply;
			int status = 200;
			if (method != "POST" || string.IsNullOrWhiteSpace(number) || string.IsNullOrEmpty(text))
			{
				string field = string.IsNullOrWhiteSpace(number) ? (yunpian ? "mobile" : "numbers") : (yunpian ? "text" : "message");
				reply = yunpian ? new JObject { ["http_status_code"] = 400, ["code"] = 2, ["msg"] = "请求参数格式错误", ["detail"] = "参数 " + field + " 格式不正确" }
					: new JObject { ["errors"] = new JArray(new JObject { ["code"] = 4, ["message"] = "No recipients specified" }), ["status"] = "failure" };
				if (yunpian) status = 400;
			}
			else
			{
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				File.AppendAllText(FilePath, number + "\t" + text.Replace("\n", " ") + "\n");
				long id = ++sent;
				reply = yunpian ? new JObject { ["code"] = 0, ["msg"] = "发送成功", ["count"] = 1, ["fee"] = 0.05, ["unit"] = "RMB", ["mobile"] = number, ["sid"] = id }
					: new JObject { ["balance"] = 0, ["batch_id"] = id, ["cost"] = 1, ["num_messages"] = 1,
						["message"] = new JObject { ["num_parts"] = 1, ["sender"] = form.TryGetValue("sender", out string sender) ? sender : "", ["content"] = text },
						["messages"] = new JArray(new JObject { ["id"] = id.ToString(), ["recipient"] = number }), ["status"] = "success" };
			}
			return (status, Encoding.UTF8.GetBytes(reply.ToString(Newtonsoft.Json.Formatting.None)));
		}
	}
}

// Stands in for the game's server (not the real one), on loopback only:
// - HTTP gate: POST /api/get_server -> {"Result":0,"ServerHost":"127.0.0.1","ServerPort":<tcp port>}
//   (or the notice / must-update answer when GateResult is 1 / 2).
// - Config host on the same port: GET /TD_1.0/v1.1.1_encrypt/<file> (StaticFunctions.configDownloadURL) -> the
//   file of ConfigFolder: updateInfo.txt (lines "version:file") and the files it lists, encrypted as the game reads them.
// - TCP game endpoint with NetTransport's frame: [len hi][len lo][mid][aid][JSON, every byte XOR 84],
//   len = JSON bytes + 2; one reply frame with the same mid/aid per request, the connection stays open
//   until the client closes it.
// One player's state (a JSON file, keys = the login reply keys) answers the login (0,0) and every request
// with Result 0 and the keys the client's handler reads, changed the plain way the request's name says.
// Its rules are only those the client shows or counts (costs, runs, missions). Ids are those of src (ProtocolType.cs, FriendType.cs...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class GameServer
{
	// Result codes (ResultInfo.cs)
	const int BAD_PARAM = 1, GEM_NOT_ENOUGH = 2, GOLD_NOT_ENOUGH = 3, PHYSICALPOWER_NOT_ENOUGH = 4, LOTTERY_NOT_ENOUGH = 12,
		STRENG_QUEUE_COLDING = 10, FRIEND_NOT_EXIST = 29, FRIEND_FULL = 45, HAS_SIGN = 46, POINT_NOT_ENOUTH = 53, EMPLOY_IN_WATITIME = 56, ALREADY_FRIEND = 64,
		MECH_NOT_EXIST = 67, TASK_CANNOT_CHECK = 125, NO_RANK_REWARD = 68, CODE_INVALID = 69, GIFT_RECEIVED = 70, EQUIPFRAG_NOT_ENOUGH = 73,
		LEVELNUM_NOT_ENOUGH = 54, PPMSG_NOT_EXIST = 134, RESP_SYS_MSG_NOT_EXIST = 135;

	public int HttpPort { get; private set; }
	public int TcpPort { get; private set; }
	public JsonObject State { get; private set; }
	public Action<string> Log = s => { };
	/// <summary>The gate's Result (ServerStatus.cs): 0 gives the game endpoint, 1 a notice with an update URL, 2 must update.</summary>
	public int GateResult { get; set; }
	/// <summary>The config host's folder: updateInfo.txt and the files it lists, stored as the game reads them; null answers 404.</summary>
	public string ConfigFolder { get; set; }
	const string ConfigPath = "/TD_1.0/v1.1.1_encrypt/";

	readonly string stateFile;
	readonly object gate = new object();
	readonly List<(int mid, int aid, string json)> requests = new List<(int, int, string)>();
	readonly Dictionary<int, Func<JsonObject, JsonObject, int>> handlers = new Dictionary<int, Func<JsonObject, JsonObject, int>>();
	readonly Random random = new Random();
	TcpListener httpListener, tcpListener;
	volatile bool running;

	public GameServer(int httpPort, int tcpPort, string stateFile)
	{
		HttpPort = httpPort;
		TcpPort = tcpPort;
		this.stateFile = stateFile;
		RegisterHandlers();
	}

	public void Start()
	{
		State = JsonNode.Parse(File.ReadAllText(stateFile)).AsObject();
		httpListener = new TcpListener(IPAddress.Loopback, HttpPort);
		tcpListener = new TcpListener(IPAddress.Loopback, TcpPort);
		httpListener.Start();
		tcpListener.Start();
		HttpPort = ((IPEndPoint)httpListener.LocalEndpoint).Port;
		TcpPort = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
		running = true;
		AcceptLoop(httpListener, ServeHttp);
		AcceptLoop(tcpListener, ServeGame);
	}

	public void Stop()
	{
		running = false;
		httpListener.Stop();
		tcpListener.Stop();
	}

	/// <summary>The requests seen so far (mid, aid, JSON text), in order.</summary>
	public List<(int mid, int aid, string json)> Requests
	{
		get { lock (gate) return new List<(int, int, string)>(requests); }
	}

	void AcceptLoop(TcpListener listener, Action<NetworkStream> serve)
	{
		new Thread(() =>
		{
			while (running)
			{
				TcpClient client;
				try { client = listener.AcceptTcpClient(); }
				catch (SocketException) { return; }
				catch (ObjectDisposedException) { return; }
				ThreadPool.QueueUserWorkItem(_ =>
				{
					using (client)
					{
						try { serve(client.GetStream()); }
						catch (IOException) { }
					}
				});
			}
		}) { IsBackground = true }.Start();
	}

	void ServeHttp(NetworkStream stream)
	{
		StringBuilder head = new StringBuilder();
		while (!head.ToString().EndsWith("\r\n\r\n"))
		{
			int b = stream.ReadByte();
			if (b < 0) return;
			head.Append((char)b);
		}
		string[] lines = head.ToString().Split("\r\n");
		string[] first = lines[0].Split(' ');
		string lengthLine = lines.FirstOrDefault(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
		byte[] form = new byte[lengthLine == null ? 0 : int.Parse(lengthLine.Substring(15).Trim())];
		ReadFull(stream, form);
		Log("gate " + lines[0] + " " + Encoding.UTF8.GetString(form));
		string path = first.Length > 1 ? first[1].Split('?')[0] : "";
		bool isGate = first[0] == "POST" && path == "/api/get_server";
		// the config host: a file of ConfigFolder under the path of StaticFunctions.configDownloadURL
		string configFile = ConfigFolder != null && first[0] == "GET" && path.StartsWith(ConfigPath) ? Path.Combine(ConfigFolder, Path.GetFileName(path)) : null;
		bool isConfig = configFile != null && File.Exists(configFile);
		string body = !isGate ? "404 Not Found" : GateResult == 0 ? "{\"Result\":0,\"ServerHost\":\"127.0.0.1\",\"ServerPort\":" + TcpPort + "}"
			: "{\"Result\":" + GateResult + ",\"Notice\":\"New version\",\"UpdateURL\":\"http://update.game.example/\"}";
		byte[] bytes = isConfig ? File.ReadAllBytes(configFile) : Encoding.UTF8.GetBytes(body);
		string status = isGate || isConfig ? "200 OK" : "404 Not Found";
		byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + (isConfig ? "text/plain" : "application/json") + "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
		stream.Write(header, 0, header.Length);
		stream.Write(bytes, 0, bytes.Length);
	}

	void ServeGame(NetworkStream stream)
	{
		byte[] len = new byte[2];
		while (ReadFull(stream, len))
		{
			byte[] frame = new byte[(len[0] << 8) + len[1]];
			if (frame.Length < 2 || !ReadFull(stream, frame)) return;
			for (int i = 2; i < frame.Length; i++) frame[i] ^= 84;
			int mid = frame[0], aid = frame[1];
			byte[] reply = Encoding.UTF8.GetBytes(Answer(mid, aid, Encoding.UTF8.GetString(frame, 2, frame.Length - 2)));
			byte[] send = new byte[reply.Length + 4];
			send[0] = (byte)((reply.Length + 2) >> 8);
			send[1] = (byte)((reply.Length + 2) & 0xff);
			send[2] = (byte)mid;
			send[3] = (byte)aid;
			for (int i = 0; i < reply.Length; i++) send[i + 4] = (byte)(reply[i] ^ 84);
			// a real server answers after a network round trip, never before the client's send has completed
			Thread.Sleep(2);
			stream.Write(send, 0, send.Length);
		}
	}

	static bool ReadFull(Stream stream, byte[] buffer)
	{
		int read = 0;
		while (read < buffer.Length)
		{
			int n = stream.Read(buffer, read, buffer.Length - read);
			if (n <= 0) return false;
			read += n;
		}
		return true;
	}

	/// <summary>Answers one request (the JSON text of a frame) and returns the reply's JSON text.</summary>
	public string Answer(int mid, int aid, string json)
	{
		lock (gate)
		{
			requests.Add((mid, aid, json));
			Log("request (" + mid + "," + aid + ") " + json);
			JsonObject request = JsonNode.Parse(json) as JsonObject ?? new JsonObject();
			JsonObject reply = new JsonObject { ["Result"] = 0 };
			Func<JsonObject, JsonObject, int> handler;
			try
			{
				reply["Result"] = handlers.TryGetValue(mid << 8 | aid, out handler) ? handler(request, reply) : BAD_PARAM;
			}
			catch (Exception e)
			{
				Log(e.ToString());
				reply = new JsonObject { ["Result"] = BAD_PARAM };
			}
			string text = reply.ToJsonString();
			Log("reply (" + mid + "," + aid + ") " + text);
			return text;
		}
	}

	// ---- state helpers ----
	static int N(JsonNode node)
	{
		if (node == null) return 0;
		JsonValue value = node.AsValue();
		int i;
		double d;
		if (value.TryGetValue(out i)) return i;
		if (value.TryGetValue(out d)) return (int)d;
		return int.Parse(value.GetValue<string>());
	}
	static string S(JsonNode node) { return node == null ? string.Empty : node.ToString(); }
	static int[] Arr(JsonNode node) { return node is JsonArray a ? a.Select(N).ToArray() : new int[0]; }
	static JsonArray J(IEnumerable<int> values) { return new JsonArray(values.Select(v => (JsonNode)v).ToArray()); }
	int Get(string key) { return N(State[key]); }
	void Add(string key, int value) { State[key] = Get(key) + value; }
	JsonObject Obj(string key) { if (!(State[key] is JsonObject)) State[key] = new JsonObject(); return State[key].AsObject(); }
	void Copy(JsonObject reply, params string[] keys) { foreach (string k in keys) reply[k] = State[k]?.DeepClone(); }

	static int Now() { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

	/// <summary>Seconds left of a hired friend's cool-down (Employ_end: when it ends, Unix seconds; Employ_wait long).</summary>
	int EmployWait(string id) { return Math.Max(0, N(Obj("Employ_end")[id]) - Now()); }

	/// <summary>A hired friend (none when the id is empty) rests for Employ_wait from now; Employ_time answers his wait.</summary>
	void Hire(string friend, JsonObject r)
	{
		if (friend != "") Obj("Employ_end")[friend] = Now() + Get("Employ_wait");
		r["Employ_time"] = EmployWait(friend);
	}

	/// <summary>Seconds left of each strengthen worker (Streng_time: when each one's time ends, Unix seconds; 0 free).</summary>
	int[] StrengLeft() { return Arr(State["Streng_time"]).Select(t => Math.Max(0, t - Now())).ToArray(); }
	void SetStrengLeft(IEnumerable<int> left) { State["Streng_time"] = J(left.Select(t => Now() + t)); }

	/// <summary>Takes cost from a counter; the error code when there is not enough.</summary>
	int Spend(string key, int cost, int error)
	{
		if (Get(key) < cost) return error;
		Add(key, -cost);
		return 0;
	}

	/// <summary>Removes (id, value) pairs from a flat list; false when one is missing.</summary>
	bool RemovePairs(string key, int[] pairs)
	{
		List<int> list = Without(Arr(State[key]), pairs);
		if (list == null) return false;
		State[key] = J(list);
		return true;
	}
	static List<int> Without(int[] from, int[] pairs)
	{
		List<int> list = from.ToList();
		for (int i = 0; i + 1 < pairs.Length; i += 2)
		{
			int at = IndexOfPair(list, pairs[i], pairs[i + 1]);
			if (at < 0) return null;
			list.RemoveRange(at, 2);
		}
		return list;
	}
	static int IndexOfPair(List<int> list, int id, int value)
	{
		for (int i = 0; i + 1 < list.Count; i += 2)
			if (list[i] == id && list[i + 1] == value) return i;
		return -1;
	}
	void AddPairs(string key, IEnumerable<int> pairs) { State[key] = J(Arr(State[key]).Concat(pairs)); }

	/// <summary>Gives (id, num) pairs: 4000 gold, 4001 crystal, ids x9xx gunner fragments, 6xxx gunner
	/// equipment (num = level), others go to the mech bag (num = exp).</summary>
	void Give(int[] pairs)
	{
		for (int i = 0; i + 1 < pairs.Length; i += 2)
		{
			int id = pairs[i], num = pairs[i + 1];
			if (id == 4000) Add("Gold", num);
			else if (id == 4001) Add("Crystal", num);
			else if (id / 100 % 10 == 9)
			{
				List<int> frag = Arr(State["GunnerFrag"]).ToList();
				int at = frag.FindIndex(x => x == id);
				if (at >= 0 && at % 2 == 0) frag[at + 1] += num; else frag.AddRange(new[] { id, num });
				State["GunnerFrag"] = J(frag);
			}
			else if (id / 1000 == 6) AddPairs("GunnerEquip", new[] { id, num });
			else AddPairs("Mech_bag", new[] { id, num });
		}
	}

	int PickFrom(string key)
	{
		int[] pool = Arr(State[key]);
		return pool.Length == 0 ? 0 : pool[random.Next(pool.Length)];
	}

	/// <summary>Raises a mission counter (Params[kind]) as the client raises its own; a mission of that kind (id / 1000)
	/// still 0 in Task whose ProgressRate the counter reaches becomes 1 (reward waiting).</summary>
	void Count(int kind, int amount)
	{
		int[] counters = Arr(State["Params"]);
		if (counters.Length <= kind) Array.Resize(ref counters, kind + 1);
		counters[kind] += amount;
		State["Params"] = J(counters);
		int[] task = Arr(State["Task"]);
		for (int i = 0; i + 1 < task.Length; i += 2)
		{
			JsonNode mission = (State["Missions"] as JsonArray ?? new JsonArray()).FirstOrDefault(m => N(m["Id"]) == task[i]);
			if (task[i] / 1000 == kind && task[i + 1] == 0 && mission != null && counters[kind] >= N(mission["ProgressRate"])) task[i + 1] = 1;
		}
		State["Task"] = J(task);
	}

	/// <summary>The runs left today of a level (its id unsigned) from Level_limit; -1 where it names none (no limit).</summary>
	int RunsLeft(string id) { return Obj("Level_limit").ContainsKey(id) ? N(Obj("Level_limit")[id]) : -1; }
	bool HasRuns(string id, int n) { return RunsLeft(id) < 0 || RunsLeft(id) >= n; }
	void UseRuns(string id, int n) { if (RunsLeft(id) >= 0) Obj("Level_limit")[id] = Math.Max(0, RunsLeft(id) - n); }

	void On(int mid, int aid, Func<JsonObject, JsonObject, int> handler) { handlers[mid << 8 | aid] = handler; }

	// ---- requests ----
	void RegisterHandlers()
	{
		// account: login with the account JSON; the reply is the player's state
		On(0, 0, (q, r) =>
		{
			if (q["User_id"] != null && S(q["User_id"]) != string.Empty) State["User_id"] = S(q["User_id"]);
			foreach (KeyValuePair<string, JsonNode> p in State) r[p.Key] = p.Value?.DeepClone();
			r["Sysmsg"] = Obj("Sys_messages").Count;
			r["Streng_time"] = J(StrengLeft());
			// every level of the 8 maps (id = map * 1000 + 1..10), 0 stars where none were won
			foreach (string key in new[] { "Level_star", "Hell_level_star" })
			{
				JsonObject stars = new JsonObject();
				for (int map = 1; map <= 8; map++)
					for (int level = 1; level <= 10; level++)
						stars[(map * 1000 + level).ToString()] = N(Obj(key)[(map * 1000 + level).ToString()]);
				r[key] = stars;
			}
			// the daily count left for every level, -1 (no limit) where the state names none
			JsonObject limits = new JsonObject();
			for (int map = 1; map <= 8; map++)
				for (int level = 1; level <= 10; level++)
				{
					string id = (map * 1000 + level).ToString();
					limits[id] = Obj("Level_limit").ContainsKey(id) ? N(Obj("Level_limit")[id]) : -1;
				}
			r["Level_limit"] = limits;
			return 0;
		});

		// game_info (mid 2)
		On(2, 3, (q, r) => { State["Guide_state"] = N(q["Guide_state"]); return 0; });
		On(2, 4, (q, r) => { State["Unlock_state"] = N(q["Unlock_state"]); return 0; });
		On(2, 5, (q, r) => { State["Skill_equiped"] = S(q["Skill_info"]); return 0; });
		On(2, 6, (q, r) =>
		{
			// the costs UISweep shows: 10 power and 1 gem a sweep (SweepInfo.hpCostPerSweep, gemCostPerSweep);
			// the gains it shows: the level's exp and gold a sweep (expPerSweep, goldPerSweep of the level file)
			int n = Math.Max(1, N(q["Sweep_num"]));
			int[] gain = Arr(Obj("Level_sweep")[S(q["Level"])]);
			if (gain.Length < 2) return BAD_PARAM;
			if (Get("Phy_power") < 10 * n) return PHYSICALPOWER_NOT_ENOUGH;
			if (!HasRuns(S(q["Level"]), n)) return LEVELNUM_NOT_ENOUGH;
			int err = Spend("Crystal", n, GEM_NOT_ENOUGH);
			if (err != 0) return err;
			UseRuns(S(q["Level"]), n);
			Add("Phy_power", -10 * n);
			Add("Exp", gain[0] * n);
			Add("Gold", gain[1] * n);
			Copy(r, "Phy_power", "Crystal", "Gold", "Exp");
			// a limited level's runs left, as a won end_pve answers them
			if (RunsLeft(S(q["Level"])) >= 0) r["Level_num"] = RunsLeft(S(q["Level"]));
			return 0;
		});
		On(2, 9, (q, r) =>
		{
			int[] list = Arr(State["Lucky_list"]);
			if (list.Length < 2) return LOTTERY_NOT_ENOUGH;
			// the price the shop shows (GetPlane.LUCK_DRAW_NUM)
			int err = Spend("Crystal", 30, GEM_NOT_ENOUGH);
			if (err != 0) return err;
			int at = random.Next(list.Length / 2) * 2;
			Give(new[] { list[at], list[at + 1] });
			r["Reward"] = J(new[] { list[at], list[at + 1] });
			r["State"] = 0;
			Copy(r, "Crystal", "Gold", "MsgCnt");
			return 0;
		});
		On(2, 10, (q, r) =>
		{
			if (N(q["Type"]) == 1)
			{
				int err = Spend("Crystal", 10, GEM_NOT_ENOUGH);
				if (err != 0) return err;
				int count = Math.Max(1, Arr(State["Lucky_list"]).Length / 2);
				State["Lucky_list"] = J(Enumerable.Range(0, count).SelectMany(i => new[] { PickFrom("Draw_pool"), 1 }));
			}
			r["Reward"] = State["Lucky_list"]?.DeepClone();
			r["Time"] = Get("Lucky_time");
			r["State"] = 0;
			Copy(r, "Crystal", "MsgCnt");
			return 0;
		});
		On(2, 19, (q, r) =>
		{
			r["Sysmsg"] = Obj("Sys_messages").Count;
			Copy(r, "Crystal", "PayTime", "MonthlyCard", "DrawInfo", "GoldBuy", "GemBuy", "PayState", "Sign_num", "Is_signed", "Sign_reward");
			return 0;
		});
		On(2, 20, (q, r) =>
		{
			if (Get("Is_signed") == 1) return HAS_SIGN;
			Add("Sign_num", 1);
			State["Is_signed"] = 1;
			// Sign_reward: (id, amount) per day
			int[] rewards = Arr(State["Sign_reward"]);
			int at = rewards.Length < 2 ? -1 : (Get("Sign_num") - 1) % (rewards.Length / 2) * 2;
			if (at >= 0)
			{
				Give(new[] { rewards[at], rewards[at + 1] });
				if (rewards[at] != 4000 && rewards[at] != 4001) r["Props"] = J(new[] { rewards[at], rewards[at + 1] });
			}
			Copy(r, "Sign_num", "Gold", "Crystal");
			return 0;
		});
		On(2, 21, (q, r) =>
		{
			int n = Math.Max(1, N(q["Buy_id"]));
			int err = Spend("Crystal", 10 * n, GEM_NOT_ENOUGH);
			if (err != 0) return err;
			Add("Gold", 1000 * n);
			Copy(r, "Crystal", "Gold", "MsgCnt");
			return 0;
		});
		On(2, 30, (q, r) =>
		{
			// mission states in Task: (mission id, 0 not done / 1 reward waiting / 2 reward taken)
			string id = S(q["Id"]);
			List<int> task = Arr(State["Task"]).ToList();
			int at = task.FindIndex(x => x.ToString() == id);
			JsonNode mission = (State["Missions"] as JsonArray ?? new JsonArray()).FirstOrDefault(m => S(m["Id"]) == id);
			if (mission == null || at < 0 || at % 2 == 1 || task[at + 1] != 1) return TASK_CANNOT_CHECK;
			task[at + 1] = 2;
			State["Task"] = J(task);
			Add("Gold", N(mission["GD"]));
			Add("Crystal", N(mission["CY"]));
			foreach (string key in new[] { "EB", "MC", "FG" })
			{
				Give(Arr(mission[key]));
				r[key] = J(Arr(mission[key]));
			}
			r["GD"] = Get("Gold");
			r["CY"] = Get("Crystal");
			Copy(r, "Task");
			return 0;
		});
		On(2, 31, (q, r) =>
		{
			int err = Spend("Crystal", 50, GEM_NOT_ENOUGH);
			if (err != 0) return err;
			Add("Phy_power", 60);
			Add("Phy_buynum", 1);
			Copy(r, "Phy_power", "Phy_lefttime", "Crystal", "Phy_buynum", "MsgCnt");
			return 0;
		});
		On(2, 40, (q, r) =>
		{
			// the power the level-detail screen shows (LevelDetailInfo.Init), by the level as sent (hell levels negated)
			JsonNode cost = Obj("Level_power")[S(q["Level"])];
			if (cost == null) return BAD_PARAM;
			if (!HasRuns(Math.Abs(N(q["Level"])).ToString(), 1)) return LEVELNUM_NOT_ENOUGH;
			string friend = S(q["EmployID"]);
			if (EmployWait(friend) > 0) return EMPLOY_IN_WATITIME;
			int err = Spend("Phy_power", N(cost), PHYSICALPOWER_NOT_ENOUGH);
			if (err != 0) return err;
			Hire(friend, r);
			// PveNet counts the power (10, 20 with a boss: the cost LevelDetailInfo shows), a hired friend
			// (EmployClass GameFriend or MomoFriend) and the start; LevelButton a level with a boss
			Count(16, N(cost));
			if (N(q["EmployClass"]) == 2 || N(q["EmployClass"]) == 3) Count(13, 1);
			Count(14, 1);
			if (N(cost) == 20) Count(24, 1);
			Copy(r, "Phy_lefttime", "Phy_power", "Task", "Activities");
			return 0;
		});
		On(2, 41, (q, r) =>
		{
			int level = N(q["Level"]), star = N(q["Star"]);
			JsonObject stars = Obj(level < 0 ? "Hell_level_star" : "Level_star");
			string id = Math.Abs(level).ToString();
			int old = N(stars[id]);
			if (star > 0)
			{
				if (star > old) stars[id] = star;
				// the level's exp and gold as a sweep of it gives them (a sweep sends the level's id unsigned)
				int[] gain = Arr(Obj("Level_sweep")[id]);
				if (gain.Length >= 2)
				{
					Add("Exp", gain[0]);
					Add("Gold", gain[1]);
				}
				if (RunsLeft(id) >= 0)
				{
					UseRuns(id, 1);
					// the next level by VictoryNet.EndPve_CallBack's rule: x010 -> (x+1)001, else id + 1
					int next = Math.Abs(level) % 10 == 0 ? (Math.Abs(level) / 1000 + 1) * 1000 + 1 : Math.Abs(level) + 1;
					r["Level_num"] = RunsLeft(id);
					r["Level_next"] = RunsLeft(next.ToString());
				}
			}
			r["First_3star"] = star == 3 && old < 3 ? 1 : 0;
			r["Props"] = new JsonArray();
			Copy(r, "Exp", "Phy_power", "Gold", "Crystal", "Task");
			return 0;
		});
		On(2, 50, (q, r) =>
		{
			string code = S(q["Code"]);
			JsonObject gifts = Obj("Gifts");
			if (Obj("Gifts_used").ContainsKey(code)) return GIFT_RECEIVED;
			if (!gifts.ContainsKey(code)) return CODE_INVALID;
			JsonObject gift = gifts[code].AsObject();
			gifts.Remove(code);
			Obj("Gifts_used")[code] = gift;
			Add("Gold", N(gift["GD"]));
			Add("Crystal", N(gift["CY"]));
			r["GiftInfo"] = gift.DeepClone();
			r["Info"] = new JsonObject { ["GD"] = Get("Gold"), ["CY"] = Get("Crystal"), ["PP"] = Get("Phy_power"), ["EB"] = new JsonArray(), ["MC"] = new JsonArray(), ["PT"] = new JsonArray() };
			Copy(r, "Task");
			return 0;
		});
		On(2, 60, (q, r) =>
		{
			JsonObject info = new JsonObject();
			JsonObject players = Obj("Players");
			if (q["Ids"] is JsonArray ids)
				foreach (JsonNode id in ids)
					if (players.ContainsKey(S(id)))
					{
						info[S(id)] = players[S(id)].DeepClone();
						// the card's hire wait (GameUserInfo: "2" index 1)
						if (info[S(id)]["2"] is JsonArray user && user.Count > 1) user[1] = EmployWait(S(id));
					}
			r["Info"] = info;
			return 0;
		});

		// strengthen (mid 3)
		On(3, 0, (q, r) =>
		{
			int type = N(q["Type"]);
			int[] id = Arr(q["Id"]);
			if (id.Length < 2) return BAD_PARAM;
			int[] skills = Arr(State["Skill_level"]);
			int level = type == 4 ? skills[id[0] % 10] : id[1];
			int[] queue = StrengLeft();
			int free = Array.IndexOf(queue, 0);
			if (free < 0) return STRENG_QUEUE_COLDING;
			int err = Spend("Gold", 100 * (level + 1), GOLD_NOT_ENOUGH);
			if (err != 0) return err;
			queue[free] = 60 * (level + 1);
			SetStrengLeft(queue);
			if (type == 4)
			{
				skills[id[0] % 10] = level + 1;
				State["Skill_level"] = J(skills);
			}
			else
			{
				// Type 0 is a piece in the bag, 1-3 one worn by that gunner: its 5 (id, level) pairs in Gunner
				string key = type == 0 ? "GunnerEquip" : "Gunner";
				List<int> list = Arr(State[key]).ToList();
				int from = type == 0 ? 0 : (type - 1) * 10;
				int at = IndexOfPair(list.GetRange(from, type == 0 ? list.Count : 10), id[0], id[1]);
				if (at >= 0)
				{
					list[from + at + 1] = level + 1;
					State[key] = J(list);
				}
			}
			// StrengNet counts a skill (type 4) and other equipment apart
			Count(type == 4 ? 19 : 18, 1);
			r["Level"] = J(new[] { id[0], level + 1 });
			r["ColdTime"] = J(queue);
			Copy(r, "Gold", "Fight", "Task");
			return 0;
		});
		On(3, 1, (q, r) =>
		{
			int[] queue = StrengLeft();
			// the client numbers workers from 1 (GnomeBox.AccelerateStart)
			int at = N(q["Queue_id"]) - 1;
			if (at < 0 || at >= queue.Length) return BAD_PARAM;
			// the price GnomeBox.ClickBox shows: 5 gems for every started 10 s left
			int err = Spend("Crystal", 5 * ((queue[at] + 9) / 10), GEM_NOT_ENOUGH);
			if (err != 0) return err;
			queue[at] = 0;
			SetStrengLeft(queue);
			r["ColdTime"] = J(queue);
			Copy(r, "Crystal", "MsgCnt");
			return 0;
		});
		On(3, 2, (q, r) =>
		{
			// the price GnomeBox shows for the next worker (GnomeBox.buyGemArr by the number bought)
			int err = Spend("Crystal", new[] { 200, 200, 300, 500 }[Get("Queue_buynum")], GEM_NOT_ENOUGH);
			if (err != 0) return err;
			Add("Queue_buynum", 1);
			AddPairs("Streng_time", new[] { 0 });
			r["ColdTime"] = J(StrengLeft());
			Copy(r, "Crystal", "MsgCnt");
			return 0;
		});
		On(3, 3, (q, r) =>
		{
			int[] queue = StrengLeft().Select(t => Math.Max(0, t - 60)).ToArray();
			SetStrengLeft(queue);
			r["ColdTime"] = J(queue);
			return 0;
		});

		// mech (mid 4)
		On(4, 0, (q, r) => LevelUpMech(q, r, false));
		On(4, 1, (q, r) => LevelUpMech(q, r, true));
		On(4, 2, (q, r) =>
		{
			string key = N(q["Type"]) == 2 ? "Mech2" : "Mech";
			int[] wear = Arr(q["Id"]);
			AddPairs("Mech_bag", Arr(State[key]));
			RemovePairs("Mech_bag", wear);
			State[key] = J(wear);
			Copy(r, "Fight");
			return 0;
		});
		On(4, 3, (q, r) =>
		{
			int type = N(q["Type"]);
			int count = type % 2 == 1 ? 10 : 1;
			int err;
			if (type < 2)
			{
				bool free = type == 0 && Get("DrawInfo") == 0;
				// the price GetPlane shows for one gem draw (250) for each draw
				err = free ? 0 : Spend("Crystal", 250 * count, GEM_NOT_ENOUGH);
				State["DrawInfo"] = 1;
			}
			else
			{
				// as GetPlane shows it: 200 points a draw (DRAW_FRIEND_POINT), the ten-draw takes the draws the points pay for, 1 to 10
				if (count == 10) count = Math.Clamp(Get("Friendpoint") / 200, 1, 10);
				err = Spend("Friendpoint", 200 * count, POINT_NOT_ENOUTH);
			}
			if (err != 0) return err;
			// MechNet counts the friend-point draws (the points spent / 200)
			if (type >= 2) Count(9, count);
			int[] got = Enumerable.Range(0, count).SelectMany(i => new[] { PickFrom("Draw_pool"), 0 }).ToArray();
			Give(got);
			r["Id"] = J(got);
			Copy(r, "DrawInfo", "Crystal", "Friendpoint", "Gold", "Task", "MsgCnt");
			return 0;
		});
		On(4, 4, (q, r) =>
		{
			int[] sold = Arr(q["Id"]);
			if (!RemovePairs("Mech_bag", sold)) return MECH_NOT_EXIST;
			Add("Gold", 100 * (sold.Length / 2));
			Copy(r, "Gold");
			return 0;
		});
		On(4, 5, (q, r) =>
		{
			int[] first = Arr(State["Init_mech"]);
			int at = N(q["Id"]) - 1;
			if (at < 0 || at >= first.Length) return BAD_PARAM;
			State["Mech"] = J(new[] { first[at], 0 });
			return 0;
		});
		On(4, 6, (q, r) =>
		{
			int err = Spend("Crystal", 20, GEM_NOT_ENOUGH);
			if (err != 0) return err;
			int[] energy = { Get("Energy_item"), 0 };
			Give(energy);
			r["Energy"] = J(energy);
			Copy(r, "Crystal", "MsgCnt");
			return 0;
		});

		// gunner (mid 5)
		On(5, 1, (q, r) =>
		{
			int slot = N(q["Type"]) - 1;
			List<int> crew = Arr(State["Gunner"]).ToList();
			int[] wear = Arr(q["Id"]);
			// Id holds the 3 equipment slots (GunnerInfo.GetEquipIntArr); the gunner's 2 skill slots stay
			if (slot < 0 || (slot + 1) * 10 > crew.Count || wear.Length != 6) return BAD_PARAM;
			AddPairs("GunnerEquip", crew.GetRange(slot * 10, 6).Chunk(2).Where(p => p[0] != -1).SelectMany(p => p));
			RemovePairs("GunnerEquip", wear.Chunk(2).Where(p => p[0] != -1).SelectMany(p => p).ToArray());
			for (int i = 0; i < 6; i++) crew[slot * 10 + i] = wear[i];
			State["Gunner"] = J(crew);
			Copy(r, "Fight", "Task");
			return 0;
		});
		On(5, 2, (q, r) =>
		{
			int err = Spend("Crystal", 30, GEM_NOT_ENOUGH);
			if (err != 0) return err;
			Give(new[] { PickFrom("Gunner_pool"), 1 });
			return 0;
		});
		On(5, 3, (q, r) =>
		{
			int[] sold = Arr(q["Id"]);
			if (!RemovePairs("GunnerEquip", sold)) return BAD_PARAM;
			Add("Gold", 100 * (sold.Length / 2));
			Copy(r, "Gold");
			return 0;
		});
		On(5, 4, (q, r) =>
		{
			string id = S(q["Id"]);
			int[] cost = Arr(Obj("Exchange_part")[id]);
			if (cost.Length < 2) return BAD_PARAM;
			List<int> frag = Arr(State["GunnerFrag"]).ToList();
			int at = frag.FindIndex(x => x == cost[0]);
			if (at < 0 || at % 2 == 1 || frag[at + 1] < cost[1]) return EQUIPFRAG_NOT_ENOUGH;
			frag[at + 1] -= cost[1];
			State["GunnerFrag"] = J(frag);
			int[] equip = { int.Parse(id), 1 };
			Give(equip);
			r["Equip"] = J(equip);
			r["Frag"] = State["GunnerFrag"].DeepClone();
			return 0;
		});

		// friend (mid 6)
		On(6, 10, (q, r) =>
		{
			JsonObject info = Obj("Friends").DeepClone().AsObject();
			// each card's energy sent (Pp_sent) and hire wait (GameUserInfo: "2" index 0 and 1)
			foreach (KeyValuePair<string, JsonNode> friend in info)
				if (friend.Value["2"] is JsonArray user && user.Count > 1)
				{
					user[0] = Obj("Pp_sent").ContainsKey(friend.Key) ? 1 : 0;
					user[1] = EmployWait(friend.Key);
				}
			r["Info"] = info;
			return 0;
		});
		On(6, 11, (q, r) => { r["Info"] = Obj("Friend_requests").DeepClone(); return 0; });
		On(6, 12, (q, r) =>
		{
			string id = S(q["Friend_id"]);
			if (Obj("Friends").ContainsKey(id)) return ALREADY_FRIEND;
			Obj("Sent_requests")[id] = N(q["Employ"]);
			return 0;
		});
		On(6, 13, (q, r) =>
		{
			string id = S(q["Friend_id"]);
			// Friend_max (when set) caps the friend list
			if (State["Friend_max"] != null && Obj("Friends").Count >= Get("Friend_max")) return FRIEND_FULL;
			if (!Obj("Friend_requests").Remove(id)) return FRIEND_NOT_EXIST;
			JsonNode player = Obj("Players")[id]?.DeepClone() ?? new JsonObject();
			Obj("Friends")[id] = player;
			r["Info"] = new JsonObject { [id] = player.DeepClone() };
			return 0;
		});
		On(6, 14, (q, r) => Obj("Friend_requests").Remove(S(q["Friend_id"])) ? 0 : FRIEND_NOT_EXIST);
		On(6, 15, (q, r) => Obj("Friends").Remove(S(q["Friend_id"])) ? 0 : FRIEND_NOT_EXIST);

		// social (mid 7)
		On(7, 0, (q, r) =>
		{
			Obj("Invited")[S(q["Momo_id"])] = 1;
			Add("Friendpoint", 10);
			Copy(r, "Friendpoint");
			return 0;
		});
		On(7, 1, (q, r) =>
		{
			r["Info"] = new JsonArray(Obj("Invited").Select(p => (JsonNode)p.Key).ToArray());
			r["Day"] = Get("Invite_day");
			return 0;
		});

		// challenge (mid 8)
		On(8, 0, (q, r) =>
		{
			if (EmployWait(S(q["Employ_id"])) > 0) return EMPLOY_IN_WATITIME;
			int err = Spend("Phy_power", 10, PHYSICALPOWER_NOT_ENOUGH);
			if (err != 0) return err;
			Hire(S(q["Employ_id"]), r);
			// ChallengeNet counts the power, the start and a hired friend (Employ_type 3 a platform friend, 2 a
			// game friend or another player)
			Count(16, 10);
			Count(14, 1);
			if (N(q["Employ_type"]) == 3 || N(q["Employ_type"]) == 2 && Obj("Friends").ContainsKey(S(q["Employ_id"]))) Count(13, 1);
			Copy(r, "Phy_power", "Phy_lefttime", "Task", "Activities");
			return 0;
		});
		On(8, 1, (q, r) =>
		{
			int[] info = Arr(q["Info"]);
			if (info.Length < 3) return BAD_PARAM;
			int at = ChallengeIndex(info[0]);
			int[] waves = ChallengeWaves();
			if (info[1] > waves[at]) waves[at] = info[1];
			if (info[2] > waves[at + 1]) waves[at + 1] = info[2];
			State["Chl_wave"] = J(waves);
			Add("Gold", 10 * info[1]);
			r["Gold_total"] = Get("Gold");
			r["Crystal_total"] = Get("Crystal");
			r["Props"] = new JsonArray();
			r["Chl_wave"] = waves[at];
			Copy(r, "Task");
			return 0;
		});
		On(8, 2, (q, r) =>
		{
			if (EmployWait(S(q["Employ_id"])) > 0) return EMPLOY_IN_WATITIME;
			int err = Spend("Phy_power", 20, PHYSICALPOWER_NOT_ENOUGH);
			if (err != 0) return err;
			Hire(S(q["Employ_id"]), r);
			int at = ChallengeIndex(N(q["Chl_id"]));
			int[] waves = ChallengeWaves();
			// ChallengeNet counts a sweep's start and 20 power
			Count(14, 1);
			Count(16, 20);
			r["Friend_point"] = Get("Friendpoint");
			r["Props"] = new JsonArray();
			r["Chl_score"] = waves[at + 1];
			// the run starts at the wave the bar shows (ChallengeBox: the best rounded down to 20s), with the level's own
			// gear and the fire stone's (Gear -1, as begin_challenge's run: Player.Start)
			r["Chl_wave"] = waves[at] / 20 * 20;
			r["Gear"] = -1;
			Copy(r, "Gold", "Phy_power", "Phy_lefttime", "Task", "Activities");
			return 0;
		});
		On(8, 4, (q, r) =>
		{
			if (Get("Rank_reward_got") == 1) return NO_RANK_REWARD;
			int rank = Get("WorldRank");
			JsonNode tier = (State["RankRewardInfo"] as JsonArray ?? new JsonArray())
				.FirstOrDefault(t => Arr(t["rewards"]).Length >= 2 && Arr(t["rewards"])[0] <= rank && Arr(t["rewards"])[1] >= rank);
			if (tier == null) return NO_RANK_REWARD;
			int[] rewards = Arr(tier["rewards"]).Skip(2).ToArray();
			Give(rewards);
			State["Rank_reward_got"] = 1;
			r["Props"] = J(rewards.Chunk(2).Where(p => p[0] != 4000 && p[0] != 4001).SelectMany(p => p));
			Copy(r, "Crystal", "Gold", "Task");
			return 0;
		});

		// message (mid 9)
		On(9, 0, (q, r) =>
		{
			Obj("Pp_sent")[S(q["ReceiverId"])] = 1;
			Count(12, 1);
			Copy(r, "Task");
			return 0;
		});
		On(9, 1, (q, r) =>
		{
			r["PhyGiveNum"] = Get("PhyGiveNum");
			r["Info"] = Obj("Pp_messages").DeepClone();
			return 0;
		});
		On(9, 2, (q, r) =>
		{
			string id = S(q["TargetUserid"]);
			JsonObject box = Obj("Pp_messages");
			if (!box.ContainsKey(id)) return PPMSG_NOT_EXIST;
			Add("Phy_power", Arr(box[id])[0]);
			box.Remove(id);
			r["PP"] = Get("Phy_power");
			r["PPTime"] = Get("Phy_lefttime");
			return 0;
		});
		On(9, 3, (q, r) =>
		{
			JsonObject box = Obj("Pp_messages");
			foreach (KeyValuePair<string, JsonNode> p in box) Add("Phy_power", Arr(p.Value)[0]);
			box.Clear();
			r["PP"] = Get("Phy_power");
			r["PPTime"] = Get("Phy_lefttime");
			return 0;
		});
		On(9, 4, (q, r) =>
		{
			r["Info"] = new JsonObject { ["sysmsg"] = SysMessageList(), ["sysmsg_expired"] = new JsonArray() };
			return 0;
		});
		On(9, 5, (q, r) =>
		{
			string id = S(q["Id"]);
			JsonObject box = Obj("Sys_messages");
			if (!box.ContainsKey(id)) return RESP_SYS_MSG_NOT_EXIST;
			TakeSysMessage(box[id]);
			box.Remove(id);
			r["Info"] = Resources();
			Copy(r, "Task");
			return 0;
		});
		On(9, 6, (q, r) =>
		{
			JsonObject box = Obj("Sys_messages");
			foreach (KeyValuePair<string, JsonNode> p in box) TakeSysMessage(p.Value);
			box.Clear();
			r["Info"] = new JsonObject { ["sysmsg"] = new JsonArray(), ["sysmsg_expired"] = new JsonArray(), ["resource"] = Resources(), ["FG"] = new JsonArray() };
			Copy(r, "Task");
			return 0;
		});
	}

	/// <summary>Strengthen (exp += 100 per material) or evolve (id + 1, exp 0) a mech or equipment in the
	/// bag (Type 0) or worn by mech 1/2 (Type 1/2), using up the materials.</summary>
	int LevelUpMech(JsonObject q, JsonObject r, bool isEvolution)
	{
		int[] target = Arr(q["Id"]);
		int[] mat = Arr(q["Mat"]).Chunk(2).Where(p => p.Length == 2 && p[0] > 0).SelectMany(p => p).ToArray();
		string key = N(q["Type"]) == 1 ? "Mech" : N(q["Type"]) == 2 ? "Mech2" : "Mech_bag";
		List<int> list = Arr(State[key]).ToList();
		int at = target.Length < 2 ? -1 : IndexOfPair(list, target[0], target[1]);
		if (at < 0 || Without(Arr(State["Mech_bag"]), mat) == null)
		{
			Copy(r, "Mech_bag", "Mech", "Mech2");
			return MECH_NOT_EXIST;
		}
		int err = Spend("Gold", isEvolution ? 500 : 100 * (mat.Length / 2), GOLD_NOT_ENOUGH);
		if (err != 0) return err;
		RemovePairs("Mech_bag", mat);
		list = Arr(State[key]).ToList();
		at = IndexOfPair(list, target[0], target[1]);
		list[at] = isEvolution ? target[0] + 1 : target[0];
		list[at + 1] = isEvolution ? 0 : target[1] + 100 * (mat.Length / 2);
		State[key] = J(list);
		// MechNet counts a strengthening's materials and the strengthening
		if (!isEvolution)
		{
			Count(11, mat.Length / 2);
			Count(17, 1);
		}
		r["Id"] = J(new[] { list[at], list[at + 1] });
		Copy(r, "Gold", "Fight", "Task");
		return 0;
	}

	/// <summary>Chl_wave is (wave, point) x 8 normal, then x 8 hell; ids are +-((i+1)*1000+11).</summary>
	static int ChallengeIndex(int challengeId)
	{
		return (Math.Abs(challengeId) / 1000 - 1 + (challengeId < 0 ? 8 : 0)) * 2;
	}
	int[] ChallengeWaves()
	{
		int[] waves = new int[32];
		Arr(State["Chl_wave"]).Take(32).ToArray().CopyTo(waves, 0);
		return waves;
	}

	JsonArray SysMessageList()
	{
		return new JsonArray(Obj("Sys_messages").Select(p => (JsonNode)new JsonObject
		{
			["Id"] = N(p.Value["Id"]), ["Icon"] = N(p.Value["Icon"]), ["Title"] = S(p.Value["Title"]),
			["Text"] = S(p.Value["Text"]), ["Time"] = N(p.Value["Time"]), ["Reward"] = N(p.Value["Reward"])
		}).ToArray());
	}

	/// <summary>A system message carries its gift as GD (gold), CY (crystal), PP (power), FP (friend points).</summary>
	void TakeSysMessage(JsonNode message)
	{
		Add("Gold", N(message["GD"]));
		Add("Crystal", N(message["CY"]));
		Add("Phy_power", N(message["PP"]));
		Add("Friendpoint", N(message["FP"]));
	}

	JsonObject Resources()
	{
		return new JsonObject
		{
			["GD"] = Get("Gold"), ["CY"] = Get("Crystal"), ["PP"] = Get("Phy_power"), ["PPTime"] = Get("Phy_lefttime"),
			["FP"] = Get("Friendpoint"), ["EB"] = new JsonArray(), ["MC"] = new JsonArray(), ["PT"] = new JsonArray(), ["FG"] = new JsonArray()
		};
	}
}

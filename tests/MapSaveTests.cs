using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using pelberia;
using StandIns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>J07: a built map saved by name, listed as a load button, loaded back, submitted by mail and cleared.</summary>
public class MapSaveTests {
	// The Control object with its chat, and the map-building scene's builder and build menu.
	static MapBuildMenu BuildScene() {
		GameControl game = Common.Control();
		RoomChat chat = Common.Chat(game);
		new GameObject("EventSystem").AddComponent<EventSystem>();

		GameObject piece = Host.Prefab("MapPiece");
		piece.AddComponent<MapPiece>().Pieces = new[] { Child(piece, "Road"), Child(piece, "Ramp"), Child(piece, "Loop") };
		var builderGo = new GameObject("MapBuilder");
		MapBuilder builder = builderGo.AddComponent<MapBuilder>();
		MapSaveLoad saveLoad = builderGo.AddComponent<MapSaveLoad>();
		(builder.MapPiecePrefab, builder.MapSaveLoad, saveLoad.MapBuilder) = (piece, saveLoad, builder);
		saveLoad.Email = builderGo.AddComponent<Emailer>();
		saveLoad.MapName = "";

		GameObject button = Host.Prefab("LoadButton");
		button.AddComponent<Button>();
		button.AddComponent<LoadMapButton>();
		Child(button, "Label").AddComponent<Text>();
		var menuGo = new GameObject("BuildMenu");
		menuGo.SetActive(false);
		MapBuildMenu menu = menuGo.AddComponent<MapBuildMenu>();
		menu.NormalMenu = Child(menuGo, "Normal");
		menu.MenuSelect = Child(menu.NormalMenu, "Save").AddComponent<Button>();
		menu.MapName = Child(menu.NormalMenu, "Name").AddComponent<InputField>();
		menu.LoadMenu = Child(menuGo, "Load");
		menu.LoadMenuContent = Child(menu.LoadMenu, "Content");
		menu.ScrollContentRect = menu.LoadMenuContent.AddComponent<RectTransform>();
		(menu.MapSaveLoad, menu.MapBuilder, menu.LoadButtonPrefab, menu.Chat) = (saveLoad, builder, button, chat);
		Host.Frame();
		return menu;
	}

	static GameObject Child(GameObject parent, string name) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static MapPiece[] Pieces(MapBuilder builder) => builder.GetComponentsInChildren<MapPiece>();

	[Fact]
	public void MapIsSavedListedLoadedThroughItsButtonSubmittedAndCleared() {
		MapBuildMenu menu = BuildScene();
		MapBuilder builder = menu.MapBuilder;
		builder.SpawnNewPiece(new Vector3(0, 0, 0), Quaternion.identity);
		builder.CurrentPieceNr = 1;
		builder.SpawnNewPiece(new Vector3(10, 0, 0), Quaternion.Euler(0, 90, 0));
		builder.CurrentPieceNr = 2;
		builder.SpawnNewPiece(new Vector3(10, 5, 30), Quaternion.Euler(20, 180, 0)).Active = false;
		var built = Pieces(builder).Select(p => (p.PieceNr, p.transform.position, p.transform.eulerAngles)).ToArray();

		// Opened, the menu names the map after Braven and the player; the player types a name and saves.
		menu.gameObject.SetActive(true);
		Assert.EndsWith(" by " + GameControl.control.playerName, menu.MapName.text);
		Assert.False(menu.Chat.CanChat);
		menu.MapName.text = "Canyon";
		menu.SaveMap();
		Assert.False(menu.gameObject.activeSelf);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Canyon.txt")));
		Assert.Contains("Saved Canyon!", menu.Chat.Lines);

		menu.gameObject.SetActive(true);
		menu.ClearMap();
		Host.Frame();
		Assert.Empty(Pieces(builder));

		// The load menu lists the saved map as a button; submitting the selected button loads it.
		menu.gameObject.SetActive(true);
		menu.OpenLoadMenu();
		LoadMapButton listed = menu.GetComponentInChildren<LoadMapButton>();
		Assert.Equal("Canyon", listed.GetComponentInChildren<Text>().text);
		Assert.Same(listed.gameObject, EventSystem.current.currentSelectedGameObject);
		Host.Submit();
		Host.Frame();
		Assert.False(menu.gameObject.activeSelf);
		var loaded = Pieces(builder).Select(p => (p.PieceNr, p.transform.position, p.transform.eulerAngles)).ToArray();
		Assert.Equal(built.Length, loaded.Length);
		for (int i = 0; i < built.Length; i++) {
			Assert.Equal(built[i].PieceNr, loaded[i].PieceNr);
			Assert.True(Vector3.Distance(built[i].position, loaded[i].position) < 1e-4f);
			Assert.True(Quaternion.Angle(Quaternion.Euler(built[i].eulerAngles), Quaternion.Euler(loaded[i].eulerAngles)) < 0.01f);
		}
		Assert.Equal("Canyon", menu.MapSaveLoad.MapName);
		Assert.Contains("Loaded Canyon!", menu.Chat.Lines);

		// Submit mails the map to the maker through the SMTP server set in the inspector.
		Emailer mailer = menu.MapSaveLoad.Email;
		(mailer.SmtpServer, mailer.FromAddress, mailer.ToAddress) = ("127.0.0.1", "player@localhost", "maker@localhost");
		menu.gameObject.SetActive(true);
		string mail = ReceiveMail(port => { mailer.SmtpPort = port; menu.SubmitMap(); });
		string sent = File.ReadAllText(Path.Combine(Application.persistentDataPath, "Canyon.txt"));
		Assert.Contains("Subject: Map: Canyon", mail);
		Assert.Contains("To: maker@localhost", mail);
		// The body comes quoted-printable: soft line breaks and "=" written as "=3D".
		Assert.Contains(sent, mail.Replace("\r", "").Replace("=\n", "").Replace("=3D", "="));
	}

	[Fact]
	public void MissingOrEmptyMapIsRefusedAndSelectedButtonScrollsTheMenu() {
		MapBuildMenu menu = BuildScene();
		MapSaveLoad saveLoad = menu.MapSaveLoad;
		menu.MapBuilder.SpawnNewPiece(new Vector3(0, 0, 0), Quaternion.identity).Active = false;
		saveLoad.SaveMap("Only", false);
		Assert.False(saveLoad.LoadMap("Missing"));
		// A map with no pieces is refused too, and the current map stays.
		menu.MapBuilder.DeleteMapHolder();
		Host.Frame();
		saveLoad.SaveMap("Empty", false);
		Assert.True(saveLoad.LoadMap("Only"));
		Assert.False(saveLoad.LoadMap("Empty"));
		Host.Frame();
		Assert.Single(Pieces(menu.MapBuilder));
		Assert.Equal("Only", saveLoad.MapName);

		// A button far down the list, once selected, scrolls the content toward it.
		menu.gameObject.SetActive(true);
		menu.OpenLoadMenu();
		LoadMapButton[] buttons = menu.GetComponentsInChildren<LoadMapButton>();
		Assert.Equal(2, buttons.Length);
		buttons[1].transform.localPosition = new Vector3(0, -600, 0);
		buttons[1].GetComponent<Button>().Select();
		Assert.Equal(600, menu.CurrentButtonY);
		Host.Run(3);
		Assert.InRange(menu.ScrollContentRect.localPosition.y, 169f, 171f);
	}

	// Runs a local SMTP server (Debian's aiosmtpd, printing what it receives) on a free port of
	// 127.0.0.1 while send runs, and returns the message it printed.
	static string ReceiveMail(Action<int> send) {
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var output = new StringBuilder();
		using Process server = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-u -m aiosmtpd -n -l 127.0.0.1:{port}") { RedirectStandardOutput = true });
		server.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
		server.BeginOutputReadLine();
		var wait = Stopwatch.StartNew();
		try {
			while (true) {
				try { using (new TcpClient("127.0.0.1", port)) break; }
				catch (SocketException) when (wait.ElapsedMilliseconds < 10000) { Thread.Sleep(100); }
			}
			send(port);
			while (wait.ElapsedMilliseconds < 20000) {
				lock (output) if (output.ToString().Contains("END MESSAGE")) break;
				Thread.Sleep(50);
			}
			lock (output) return output.ToString();
		}
		finally { server.Kill(); server.WaitForExit(); }
	}
}

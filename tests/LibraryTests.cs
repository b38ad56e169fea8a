/*
 * Tests the library screen: camera navigation over shelf sections, a catalogue sync that installs,
 * verifies and removes books, download recovery at restart, and the details popups. Seed runs a
 * shell script that writes the new book fox_crow into a data folder's Parse store. Seeding before
 * the start lets the sync at start see the book; seeding after it needs a manual MyTimeEvent
 * re-query. The static using lets Run, Start and NewUserInLibrary be called unqualified.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static StartTests;

/// <summary>The library: shelf navigation, catalogue sync and download, the details popups, after a book closes.</summary>
public class LibraryTests
{
	/// <summary>Seeds the Parse store under data with the new book fox_crow (tests/LibraryData/seed.sh).</summary>
	static void Seed(string data, bool badSum = false)
	{
		// The script gets the data folder and, for badSum, the argument badsum. WaitForExit keeps
		// the app from starting before the store is written.
		Process.Start("sh", new[] { Path.Combine(Engine.ProjectRoot, "tests", "LibraryData", "seed.sh"), data, badSum ? "badsum" : "" }).WaitForExit();
	}

	static string NewData() { return Directory.CreateTempSubdirectory("test-").FullName; }

	static Vector3 At(string name) { return GameObject.Find(name).transform.position; }

	/// <summary>
	/// Single throws unless exactly one camera is named myCamera.
	/// </summary>
	static Vector3 CameraAt() { return Object.FindObjectsOfType<Camera>().Single(c => c.name == "myCamera").transform.position; }

	[Fact]
	public void ArrowsAndTheMiniMapMoveTheCameraAndHideArrowsAtTheEdges()
	{
		PlayerHost host = NewUserInLibrary();
		// One tap right reaches Section2, where the right arrow is gone and the left one shows.
		Run(host, "wait 3", "tap button_Nav_Right", "wait 2");
		string screen = PlayerHost.Screen();
		Assert.Contains("button_Nav_Left", screen);
		Assert.DoesNotContain("button_Nav_Right", screen);
		Assert.Equal(At("Section2").x, CameraAt().x, 0.5f);

		// The arrows are hidden while the mini map is open.
		screen = Run(host, "tap button_ShowMinMap", "wait 1", "screen");
		Assert.DoesNotContain("button_Nav_Left", screen);
		// Jumping to Section4 puts the camera at its height, where only the down arrow remains.
		Run(host, "tap Section4/button_MinMapNavigation", "wait 2");
		screen = PlayerHost.Screen();
		Assert.Contains("button_Nav_Down", screen);
		Assert.DoesNotContain("button_Nav_Up", screen);
		Assert.Equal(At("Section4").y, CameraAt().y, 0.5f);

		// A left swipe from Section4 moves the camera to Section3's x.
		Run(host, "swipe left", "wait 2");
		Assert.Equal(At("Section3").x, CameraAt().x, 0.5f);
	}

	[Fact]
	public void TheSyncInstallsANewBookFromTheCatalogueAndPlacesItsCover()
	{
		string data = NewData();
		Seed(data);
		NewUserInLibrary(data);

		// Installation leaves the book's json, an entry in metaversions.json, and its cover on the
		// shelf after Section2 in the screen dump.
		Assert.True(File.Exists(data + "/Books/fox_crow/fox_crow.json"));
		Assert.Contains("fox_crow", FileUtils.ReadContent(data + "/metaversions.json", true));
		Assert.Contains("<fox_crow_meta/cover>", PlayerHost.Screen().Split("Section2")[1]);
	}

	[Fact]
	public void ABookWithAWrongChecksumIsNotInstalled()
	{
		string data = NewData();
		// With badsum the checksum fails, so neither the book folder nor its cover appears.
		Seed(data, badSum: true);
		NewUserInLibrary(data);

		Assert.False(Directory.Exists(data + "/Books/fox_crow"));
		Assert.DoesNotContain("<fox_crow_meta/cover>", PlayerHost.Screen());
	}

	[Fact]
	public void ACoverPlacedByTheHourlyReQueryOpensItsDetails()
	{
		string data = NewData();
		PlayerHost host = NewUserInLibrary(data);
		// Seeding after the start and calling MyTimeEvent by hand stands in for the hourly
		// re-query.
		Seed(data);
		StoryResourceHandler.instance.MyTimeEvent(null, null);
		Run(host, "wait 1");

		Assert.Contains("Popup_BookDetails(Clone)", Run(host, "tap Section2/Book1", "wait 1", "screen"));

		// the next re-query reads the catalogue afresh: a book the server marks deleted goes
		string store = data + "/ParseStore/StoryResourcesAndroid.json";
		// Every active status in the catalogue becomes delete.
		File.WriteAllText(store, File.ReadAllText(store).Replace("\"active\"", "\"delete\""));
		StoryResourceHandler.instance.MyTimeEvent(null, null);
		Run(host, "wait 1");
		Assert.False(Directory.Exists(data + "/Books/fox_crow"));
	}

	[Fact]
	public void ARestartKeepsTheBooksOfATruncatedIndexAndMovesInAVerifiedDownload()
	{
		string data = NewData();
		Seed(data);
		NewUserInLibrary(data);
		// fox_crow's next version was verified in temp/ when the app stopped, before it moved in
		FileUtils.CopyDirectory(data + "/Books/fox_crow", data + "/temp/fox_crow", true);
		File.WriteAllText(data + "/temp/fox_crow/v2.txt", "v2");
		// The progress file records version 2 as verified, so the restart moves temp/fox_crow in;
		// v2.txt marks the copy that moved.
		File.WriteAllText(data + "/temp/fox_crow_downloadProgress.json", "{\"MetaVersion\": 2, \"PageIndex\": 2, \"State\": \"CONTENT_VERIFIED\"}");
		string index = File.ReadAllText(data + "/metaversions.json");
		// Truncating the index to half its length must not lose daddy_and_me's files or its cover
		// on the shelf.
		File.WriteAllText(data + "/metaversions.json", index.Substring(0, index.Length / 2));
		string screen = Run(Start(data), "wait 3", "screen");

		Assert.True(File.Exists(data + "/Books/daddy_and_me/daddy_and_me.json"));
		Assert.Contains("<daddy_and_me_meta/cover>", screen);
		Assert.True(File.Exists(data + "/Books/fox_crow/v2.txt"));
	}

	[Fact]
	public void AFreeBookOpensDetailsAndABookOutsideTheFreeListOpensSubscribe()
	{
		PlayerHost host = NewUserInLibrary();
		// A free book opens the details popup with Play enabled and no Read button, and shelf
		// navigation is locked while the popup is open.
		string details = Run(host, "tap Section1/Book1", "wait 1", "screen");
		Assert.Contains("Popup_BookDetails(Clone)", details);
		Assert.Contains("button_Play  [button]", details);
		Assert.DoesNotContain("button_Read", details);
		Assert.False(BookShelfScreenManager.instance.CanNavigate);

		// Book3 is outside the free list: its popup has Play off and offers Subscribe.
		string subscribe = Run(host, "tap button_Close", "wait 1", "tap Section1/Book3", "wait 1", "screen");
		Assert.Contains("Popup_BookDetails_Subscribe(Clone)", subscribe);
		Assert.Contains("button_Play  [button, off]", subscribe);
		Assert.Contains("button_Subscribe  [button]", subscribe);
	}

	[Fact]
	public void ABookWithoutContentDownloadsFromTheDetailsPopup()
	{
		string data = NewData();
		Seed(data);
		NewUserInLibrary(data);
		// Deleting the book's json and the catalogue leaves fox_crow without content. Re-seeding
		// after 15 s lets a tap on its cover fetch it without a downloading popup left on screen.
		File.Delete(data + "/Books/fox_crow/fox_crow.json");
		File.Delete(data + "/ParseStore/StoryResourcesAndroid.json");
		PlayerHost host = Start(data);
		Run(host, "wait 15");
		Seed(data);

		string screen = Run(host, "tap Section2/Book1", "wait 1", "screen");
		Assert.True(File.Exists(data + "/Books/fox_crow/fox_crow.json"));
		Assert.DoesNotContain("popup_Downloading", screen);
		Assert.Contains("button_Play  [button]", screen);
	}

	[Fact]
	public void ClosingABookReopensItsDetailsOrOpensAJustCompletedBookToRead()
	{
		PlayerHost host = NewUserInLibrary();
		// Listening and then closing the book returns to the details popup.
		Run(host, "tap Section1/Book1", "wait 1", "tap button_Listen", "wait 1");
		Assert.Contains("Popup_BookDetails(Clone)", Run(host, "tap button_ClosePopup", "wait 1", "screen"));

		Run(host, "tap button_Listen", "wait 1");
		// Marking the book completed while it is open makes closing it open the book to read (a
		// UIBook) and clears the unread code.
		GameInitManager.instance.stateManager.appStateController.GetCompletedBooks()["daddy_and_me"] = 1;
		Run(host, "tap button_ClosePopup", "wait 6");
		Assert.NotNull(Object.FindObjectOfType<UIBook>());
		Assert.Equal(string.Empty, BookShelfScreenManager.instance.CurrentlyOpenedUnreadBookCode);
	}
}

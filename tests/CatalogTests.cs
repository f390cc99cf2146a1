/*
 * Drives the menu scene through its catalog panel by clicking buttons and stepping the engine,
 * then checks which panels and buttons show for free, locked and activated books. The constructor
 * registers and loads the Menu scene, then runs until DLC initialization has its version table, so
 * each test starts from a ready catalog. The books field holds the BooksManager singleton, which
 * tests call directly to reset or reload the shown book without clicks. The tests cover the button
 * set for each kind of book, starting an unlocked level, the code entry, the birth-year gate
 * before a purchase, download links and the back key.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>J1 to J5 and J11: the catalog panel of the menu scene.</summary>
public class CatalogTests : EngineTest
{
    /// <summary>
    /// Set once the scene is up; tests use it to call UpdateControlState, ResetBookInfo,
    /// ResetCatalogContent, OpenURL and LoadBookInfo directly.
    /// </summary>
    BooksManager books;

    public CatalogTests()
    {
        Engine.RegisterScene("Menu", Scenes.BuildMenu);
        SceneManager.LoadScene("Menu");
        // Waits until both the DLC instance and its bundlesVersionController exist, so the first
        // Click sees the catalog with its bundle state loaded.
        RunUntil(() => DLCInitialization.Instance && DLCInitialization.Instance.bundlesVersionController != null);
        books = BooksManager.Instance;
    }

    /// <summary>
    /// Same check as Shown, used where the target is a whole panel.
    /// </summary>
    static bool Open(string panel) { return Shown(panel); }

    [Fact]
    public void BookPanelShowsTheButtonsOfEachKindOfBook()
    {
        // With no manifest loaded the bundle download is off and the error shows, until Update sees one.
        var manifest = AssetBundles.AssetBundleManager.AssetBundleManifestObject;
        AssetBundles.AssetBundleManager.AssetBundleManifestObject = null;
        Click("FreeBook");
        Assert.Equal("Magic Panda", Get<Text>("Title").text);
        Assert.True(Shown("DownloadButton") && Shown("DownloadBundleButton") && !Shown("StartButton") && !Shown("BuyButton"));
        Assert.True(Shown("DownloadError") && !Get<Button>("DownloadBundleButton").interactable);
        AssetBundles.AssetBundleManager.AssetBundleManifestObject = manifest;
        // One step is enough for the restored manifest to hide the error and re-enable the bundle
        // button.
        Engine.Step();
        Assert.True(!Shown("DownloadError") && Get<Button>("DownloadBundleButton").interactable);

        Click("PaidBook");
        Assert.True(Shown("BuyButton") && Shown("RestoreButton") && Shown("StartButton"));
        Assert.False(Shown("DownloadButton") || Shown("PrintButton") || Shown("DownloadBundleButton"));

        // Activation goes straight to BooksCollection, so UpdateControlState is called before
        // asserting that the panel shows Print instead of Buy.
        BooksCollection.Instance.ActivateItem(Scenes.PaidBookID);
        books.UpdateControlState();
        Assert.True(Shown("PrintButton") && !Shown("BuyButton"));

        // After ResetBookInfo, currentBookInfo is null, Frame and StartButton are hidden and Title
        // is empty.
        books.ResetBookInfo();
        Assert.True(books.currentBookInfo == null && !Shown("Frame") && !Shown("StartButton") && Get<Text>("Title").text == "");
        Click("PaidBook");
        // ResetCatalogContent, called with the paid book selected, hides Print, Restore and Start.
        books.ResetCatalogContent();
        Assert.False(Shown("PrintButton") || Shown("RestoreButton") || Shown("StartButton"));
    }

    [Fact]
    public void UnlockedBookStartsItsLevel()
    {
        // Registers a scene under the paid book's ID so that starting the book has a level to
        // load; ZooPage marks its arrival.
        Engine.RegisterScene(Scenes.PaidBookID, () => new GameObject("ZooPage"));
        BooksCollection.Instance.ActivateItem(Scenes.PaidBookID);
        Click("PaidBook");
        Click("StartButton");
        // Start first swaps the catalog for the loading panel; the active scene changes only on
        // the next step.
        Assert.True(Open("LoadingPanel") && !Open("CatalogPanel"));
        Engine.Step();
        Assert.Equal(Scenes.PaidBookID, SceneManager.GetActiveScene().name);
        Assert.True(Shown("ZooPage"));
        Assert.Contains(Analytics.Events, e => e.name == "Start Book" && (string)e.data["Book Name"] == Scenes.PaidBookID);
    }

    [Fact]
    public void WrongCodeIsRefusedAndTheBookStaysLocked()
    {
        Click("PaidBook");
        Click("StartButton");
        Assert.True(Open("PasswordPanel") && !Open("LoadingPanel"));
        var field = Get<InputField>("CodeField");
        // The field is limited to 8 characters, so a nine-digit entry is cut to its first eight.
        Assert.Equal(8, field.characterLimit);
        field.text = "123456789";
        Assert.Equal("12345678", field.text);
        Click("UnlockButton");
        // The EventSystem stays enabled after a wrong code, so the panel still takes input for
        // another try.
        Assert.True(Object.FindObjectOfType<EventSystem>().enabled);
        Assert.Equal("The code is not right", Get<Text>("PasswordError").text);
        Assert.Equal("Enter the code from your book", Get<Text>("PasswordTitle").text);
        Assert.False(BooksCollection.Instance.IsItemActivated(Scenes.PaidBookID));
        Assert.True(Open("PasswordPanel") && !Open("LoadingPanel"));
    }

    [Fact]
    public void ParentalGateTakesOnlyYearsFrom1917To2000()
    {
        Click("PaidBook");
        // An empty answer, one year past the upper bound and one year below the lower bound each
        // lead to WrongAnswer; BackToCatalogButton closes the gate, and the next Buy starts with
        // an empty field.
        foreach (var answer in new[] { "", "2001", "1916" })
        {
            Click("BuyButton");
            Assert.True(Open("KidsCheckPanel") && Shown("KidsCheck") && Get<InputField>("YearField").text == "");
            Get<InputField>("YearField").text = answer;
            Click("AnswerButton");
            Assert.True(Shown("WrongAnswer") && !Shown("KidsCheck") && Open("KidsCheckPanel"));
            Click("BackToCatalogButton");
        }
        Click("BuyButton");
        Get<InputField>("YearField").text = "2000";
        Click("AnswerButton");
        // The store stand-in answers unpaid: the book stays locked.
        Assert.True(Open("CatalogPanel") && !Open("KidsCheckPanel"));
        // A passing year is stored as Analytics.BirthYear.
        Assert.Equal(2000, Analytics.BirthYear);
        Assert.False(BooksCollection.Instance.IsItemActivated(Scenes.PaidBookID));
        Assert.True(Shown("BuyButton") && !Shown("PrintButton"));

        // With the product marked paid, the same gate with the lowest accepted year, 1917, ends in
        // activation.
        BillingStore.MarkPaid("com.example.colouring.zoo");
        Click("BuyButton");
        Get<InputField>("YearField").text = "1917";
        Click("AnswerButton");
        Assert.True(BooksCollection.Instance.IsItemActivated(Scenes.PaidBookID));
        Assert.True(Shown("PrintButton") && !Shown("BuyButton"));
    }

    [Fact]
    public void DownloadLinkOpensForFreeAndActivatedBooksOnly()
    {
        Click("FreeBook");
        Click("DownloadButton");
        Assert.Equal(new[] { "https://example.com/books/panda.pdf" }, Engine.OpenedURLs);
        Click("PaidBook");
        // On a locked paid book OpenURL(false) opens nothing; the list still holds only the free
        // book's link.
        books.OpenURL(false);
        Assert.Single(Engine.OpenedURLs);
        BooksCollection.Instance.ActivateItem(Scenes.PaidBookID);
        // Reloads the current book so the panel picks up the activation before Print is clicked.
        books.LoadBookInfo(books.currentBookInfo);
        Click("PrintButton");
        Assert.Equal("https://example.com/books/zoo.pdf", Engine.OpenedURLs.Last());
        // Three attempts log three events, although only two links were opened.
        Assert.Equal(3, Analytics.Events.Count(e => e.name == "Download book"));
    }

    [Fact]
    public void BackKeyQuits()
    {
        Engine.Step();
        // One plain step does not request quit; Escape followed by a step does.
        Assert.False(Engine.QuitRequested);
        Input.Press(KeyCode.Escape);
        Engine.Step();
        Assert.True(Engine.QuitRequested);
    }
}

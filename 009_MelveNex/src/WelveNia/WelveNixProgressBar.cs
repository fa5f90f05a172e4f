/*
 * Wraps a UI Toolkit ProgressBar from a UXML template and adds a second fill element, so the bar
 * can show either an endless sliding animation or a measured percentage. UxmlTraits copies the
 * range attributes onto the element and then calls PostInit. PostInit sets the range, builds a
 * paused animation and hides the bar. StartProgressBar shows the bar and picks a mode from the
 * LoadingToken's type. Each mode polls the token between yields until loading ends or two minutes
 * pass, then hides the bar.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia
{
  public class WelveNixProgressBar : WelveNixVisualElement
  {
    public override VisualElement contentContainer { get; }

    public bool IsHidden => _progressBar.style.display == DisplayStyle.None;

    private float _lowValue1;
    private float _maxValue1;
    private float _lowValue2;
    private float _maxValue2;
    private ProgressBar _progressBar;
    private VisualElement _progressBarVisualElement2;

    private readonly VisualElement _progressBarVisualElement1;

    private IVisualElementScheduledItem _scheduledItem;

    [Preserve]
    public new class UxmlFactory : UxmlFactory<WelveNixProgressBar, UxmlTraits>
    {
    }

    [Preserve]
    public new class UxmlTraits : WelveNixUxmlTraits
    {
      readonly UxmlFloatAttributeDescription lowValue1 = new()
      {
        name = "low-value-1",
        defaultValue = 25
      };

      readonly UxmlFloatAttributeDescription maxValue1 = new()
      {
        name = "max-value-1",
        defaultValue = 100
      };

      readonly UxmlFloatAttributeDescription lowValue2 = new()
      {
        name = "low-value-2",
        defaultValue = -1
      };

      readonly UxmlFloatAttributeDescription maxValue2 = new()
      {
        name = "max-value-2",
        defaultValue = -1
      };

      public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
      {
        // PostInit runs last because it reads the fields set just above.
        base.Init(ve, bag, cc);
        (ve as WelveNixProgressBar)._lowValue1 = lowValue1.GetValueFromBag(bag, cc);
        (ve as WelveNixProgressBar)._maxValue1 = maxValue1.GetValueFromBag(bag, cc);
        (ve as WelveNixProgressBar)._lowValue2 = lowValue2.GetValueFromBag(bag, cc);
        (ve as WelveNixProgressBar)._maxValue2 = maxValue2.GetValueFromBag(bag, cc);

        (ve as WelveNixProgressBar).PostInit();
      }
    }

    public WelveNixProgressBar()
    {
      var g = MelveNexLoader
        .Addressable<VisualTreeAsset>("UXML_Templates/InformationComponents/welvenix-progress-bar.uxml")
        .Instantiate();

      VisualElement panel = g.Children().First();
      hierarchy.Add(panel);

      contentContainer = panel.Q<VisualElement>("panel-content");

      _progressBar = panel.Q<ProgressBar>("progress-bar");
      // The first fill element sits two levels down in the ProgressBar's own tree; the added
      // element takes the same USS class so it looks alike.
      VisualElement progressBarContainer = _progressBar.Children().First().Children().First();
      _progressBarVisualElement1 = progressBarContainer.Children().First();
      _progressBarVisualElement1.style.width = new StyleLength(new Length(50, LengthUnit.Percent));
      _progressBarVisualElement1.style.right = 0;

      _progressBarVisualElement2 = new VisualElement();
      _progressBarVisualElement2.AddToClassList("unity-progress-bar__progress");
      progressBarContainer.Add(_progressBarVisualElement2);
    }

    private void PostInit()
    {
      _progressBar.lowValue = _lowValue1;
      _progressBar.highValue = _maxValue1;

      int percentage = 0;
      int width = 51;
      // Runs every 20 ms: p cycles from −50 up to 97 in steps of 3, and p2 runs 100 points ahead
      // over a 200-step cycle; at percentage 0, p is −50 and p2 is 50.
      _scheduledItem = schedule.Execute(() =>
      {
        int p = (percentage % 150) - 50;
        int p2 = ((percentage + 100) % (200)) - 50;
        _progressBarVisualElement1.style.left = new StyleLength(new Length(p, LengthUnit.Percent));
        _progressBarVisualElement2.style.left = new StyleLength(new Length(p2, LengthUnit.Percent));
        percentage += 3;
      }).Every(20);
      // Stays paused until the undefined mode resumes it.
      _scheduledItem.Pause();

      _progressBarVisualElement1.style.width = new StyleLength(new Length(width, LengthUnit.Percent));
      _progressBarVisualElement2.style.width = new StyleLength(new Length(width, LengthUnit.Percent));

      HideBar();
    }

    public async Task StartProgressBar(LoadingToken loadingToken)
    {
      _progressBar.style.display = DisplayStyle.Flex;

      switch (loadingToken.loadingType)
      {
        case LoadingType.Undefined:
          StartUndefinedBar(loadingToken);
          break;
        case LoadingType.Defined:
          StartDefinedBar(loadingToken);
          break;
        default:
          // Any loading type other than the two handled here throws.
          throw new ArgumentOutOfRangeException();
      }
    }

    private async Task StartUndefinedBar(LoadingToken loadingToken)
    {
      _progressBarVisualElement2.style.opacity = 1;
      _scheduledItem.Resume();

      // The 120 × 1000 ms delay caps the wait at two minutes even if the token never stops
      // loading.
      Task timeOutTask = Task.Delay(120 * 1000);
      while (loadingToken.isLoading && !timeOutTask.IsCompleted)
        await Task.Yield();

      _scheduledItem.Pause();
      HideBar();
    }

    /// <summary>
    /// The first fill is made full width and shifted left by 100 − progress percent, so progress 40
    /// puts it at −60% and 40% of the bar shows filled.
    /// </summary>
    private async Task StartDefinedBar(LoadingToken loadingToken)
    {
      // Hides the second fill, which only the sliding animation uses.
      _progressBarVisualElement2.style.opacity = 0;

      int widthPercentage = 100;
      _progressBarVisualElement1.style.width = new StyleLength(new Length(widthPercentage, LengthUnit.Percent));

      Task timeOutTask = Task.Delay(120 * 1000);
      while (loadingToken.isLoading && !timeOutTask.IsCompleted)
      {
        float progress = loadingToken.loadingPercentage;

        _progressBarVisualElement1.style.left = new StyleLength(new Length(-widthPercentage + progress, LengthUnit.Percent));

        await Task.Yield();
      }

      HideBar();
    }
    /// <summary>
    /// IsHidden reads the same display style that this sets.
    /// </summary>
    private void HideBar()
    {
      _progressBar.style.display = DisplayStyle.None;
    }
  }
}

// Stand-in for the phone's screen and finger (not part of the app): starts MainActivity as Android would,
// lays the current page out to the screen, shows it as text and carries out touches, on the native views of
// the elements where the app's Android code listens to them. The host program and the tests drive the app
// through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.StandIn;
using Android.Views;
using MorseCode.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Xamarin.Forms.View;

namespace AndroidHost
{
    public class HostEngine
    {
        private readonly Dictionary<Element, IVisualElementRenderer> renderers = new Dictionary<Element, IVisualElementRenderer>();

        public MainActivity Activity { get; private set; }

        public static HostEngine Start(string sharedText = null)
        {
            var intent = new Intent(Intent.ActionMain);
            if (sharedText != null)
            {
                intent = new Intent(Intent.ActionSend);
                intent.SetType("text/plain");
                intent.PutExtra(Intent.ExtraText, sharedText);
            }
            var engine = new HostEngine { Activity = ActivityManager.Start<MainActivity>(intent) };
            engine.Settle();
            return engine;
        }

        public string Run(string line)
        {
            // The line splits into at most three parts, so the last argument keeps its spaces:
            // "type Name John Smith" gives arg1 "Name" and arg2 "John Smith", while rest keeps
            // everything after the command word.
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "";
            string arg1 = parts.Length > 1 ? parts[1] : null;
            string rest = parts.Length > 1 ? line.Trim().Substring(parts[0].Length).Trim() : null;
            string arg2 = parts.Length > 2 ? parts[2] : null;
            switch (parts[0])
            {
                case "screen":
                    return UiThread.Invoke(Screen);
                case "go":
                    UiThread.InvokeAsync(() => Shell.Current.GoToAsync(arg1)).GetAwaiter().GetResult();
                    break;
                case "back":
                    UiThread.InvokeAsync(Back).GetAwaiter().GetResult();
                    break;
                case "type":
                    UiThread.Invoke(() => ((InputView)Find(arg1)).Text = arg2 ?? "");
                    break;
                case "tap":
                    UiThread.Invoke(() => Tap(rest));
                    break;
                case "hold":
                    Hold(arg1, int.Parse(arg2));
                    break;
                case "longpress":
                    UiThread.Invoke(() => NativeClick(Find(arg1), longClick: true));
                    break;
                case "swipe":
                    UiThread.Invoke(() =>
                    {
                        var list = renderers[Find(arg1)].View;
                        // Unlike a finger, which sends move events in between, only a down and an
                        // up event reach the list; for a width of 1080, left runs from x 900 to
                        // 180 and right from 180 to 900, both at y 1000.
                        float width = (float)Device.Info.PixelScreenSize.Width, from = arg2 == "left" ? width * 5 / 6 : width / 6;
                        list.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, from, 1000, 0));
                        list.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, width - from, 1000, 150));
                    });
                    break;
                case "pick":
                    UiThread.Invoke(() => Pick(Find(arg1), int.Parse(arg2)));
                    break;
                case "answer":
                    Phone.Answers.Enqueue(rest ?? "");
                    return "";
                case "wait":
                    Thread.Sleep(int.Parse(arg1));
                    break;
                default:
                    return $"unknown command: {parts[0]}";
            }
            Settle();
            return "";
        }

        public Page CurrentPage
        {
            get
            {
                var shell = Shell.Current;
                if (shell == null)
                    return Application.Current.MainPage;
                if (shell.Navigation.ModalStack.Count > 0)
                    return shell.Navigation.ModalStack.Last();
                var content = shell.CurrentItem?.CurrentItem?.CurrentItem;
                if (content != null && shell.CurrentPage == null)
                    ((IShellContentController)content).GetOrCreateContent();
                return shell.CurrentPage;
            }
        }

        public void Settle()
        {
            for (int i = 0; i < 5; i++)
            {
                Thread.Sleep(30);
                // Each empty Invoke returns only after the work queued before it on the UI thread
                // has run, and five rounds with pauses let chained continuations finish; pages are
                // laid out only here, not on every frame as on a device.
                UiThread.Invoke(() => { });
            }
            UiThread.Invoke(() =>
            {
                var size = Device.Info.ScaledScreenSize;
                foreach (var page in new[] { Application.Current.MainPage, CurrentPage }.Distinct())
                    page.Layout(new Rectangle(0, 0, size.Width, size.Height));
                Attach(CurrentPage);
            });
        }

        private void Attach(Element element)
        {
            if (element is VisualElement visual && !renderers.ContainsKey(element))
                renderers[element] = Platform.CreateRendererWithContext(visual, Activity);
            foreach (var child in Children(element))
                Attach(child);
        }

        private void NativeClick(Element element, bool longClick)
        {
            // List rows are built by CreateRow and never attached, so a renderer is made just for
            // this click and is then detached and dropped.
            bool inListRow = !renderers.ContainsKey(element);
            Attach(element);
            var view = renderers[element]?.View ?? throw new InvalidOperationException("the element has no native view");
            if (longClick)
                view.PerformLongClick();
            else
                view.PerformClick();
            if (inListRow)
            {
                renderers[element].SetElement(null);
                renderers.Remove(element);
            }
        }

        private async Task Back()
        {
            var shell = Shell.Current;
            if (shell.Navigation.ModalStack.Count > 0)
            {
                if (!shell.Navigation.ModalStack.Last().SendBackButtonPressed())
                    await shell.Navigation.PopModalAsync();
            }
            else if (!shell.SendBackButtonPressed() && shell.Navigation.NavigationStack.Count > 1)
            {
                await shell.Navigation.PopAsync();
            }
        }

        private void Tap(string nameOrText)
        {
            var element = Find(nameOrText);
            if (element.Effects.Any())
            {
                NativeClick(element, longClick: false);
                return;
            }
            switch (element)
            {
                // Unlike a finger on a device, these cases drive the Forms elements directly
                // rather than their native views; only elements with effects go through the native
                // click above.
                case IButtonController button:
                    button.SendClicked();
                    break;
                case RadioButton radio:
                    radio.IsChecked = true;
                    break;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    break;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    break;
                case Span span:
                    foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                        tap.Command?.Execute(tap.CommandParameter);
                    break;
                case View view:
                    // The tap goes to the nearest ancestor that has any gesture recognizer,
                    // because the touched view itself may have none.
                    while (!view.GestureRecognizers.Any() && view.Parent is View parent)
                        view = parent;
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                        typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                            .Invoke(tap, new object[] { view });
                    break;
            }
        }

        private void Hold(string name, int milliseconds)
        {
            var element = UiThread.Invoke(() => Find(name));
            UiThread.Invoke(() => ((IButtonController)element).SendPressed());
            // The sleep runs off the UI thread, so work posted while the button is held still
            // runs.
            Thread.Sleep(milliseconds);
            UiThread.Invoke(() => ((IButtonController)element).SendReleased());
        }

        private static void Pick(Element element, int index)
        {
            if (element is Picker picker)
            {
                picker.SelectedIndex = index;
                return;
            }
            var item = Items(ItemsSource(element), IsGrouped(element)).ElementAt(index);
            if (element is CollectionView collection)
            {
                collection.SelectedItem = item;
            }
            else if (element is ListView list)
            {
                list.SelectedItem = item;
                list.NotifyRowTapped(0, index, null);
            }
        }

        private Element Find(string nameOrText)
        {
            // "list[n].part" builds row n afresh from the item template; "Items[2].Delete", for
            // example, looks in the third item's row for an element whose StyleId, shown value or
            // type name is Delete.
            var rowElement = System.Text.RegularExpressions.Regex.Match(nameOrText, @"^(\w+)\[(\d+)\]\.(.+)$");
            if (rowElement.Success)
            {
                var list = Find(rowElement.Groups[1].Value);
                var row = CreateRow(list, Items(ItemsSource(list), IsGrouped(list)).ElementAt(int.Parse(rowElement.Groups[2].Value)), ItemTemplate(list));
                string part = rowElement.Groups[3].Value;
                return new Element[] { row }.Concat(Descendants(row)).FirstOrDefault(e => IsShown((VisualElement)e) && (e.StyleId == part || Value(e) == part || e.GetType().Name == part))
                    ?? throw new InvalidOperationException($"no element '{nameOrText}' on the screen");
            }
            var page = CurrentPage;
            var all = new Element[] { page }.Concat(page.ToolbarItems).Concat(Descendants(page)).ToList();
            all.AddRange(all.OfType<Label>().Where(IsShown).SelectMany(label => label.FormattedText?.Spans ?? Enumerable.Empty<Span>()).ToList());
            var nth = System.Text.RegularExpressions.Regex.Match(nameOrText, @"^(.+)\[(\d+)\]$");
            // An exact StyleId match is tried first, then any shown element whose StyleId or value
            // matches, then "text[n]" picks the n-th such match, counting from zero.
            return all.FirstOrDefault(e => e.StyleId == nameOrText && IsShownAs(e, nameOrText))
                ?? all.FirstOrDefault(e => IsShownAs(e, nameOrText))
                ?? (nth.Success ? all.Where(e => IsShownAs(e, nth.Groups[1].Value)).ElementAtOrDefault(int.Parse(nth.Groups[2].Value)) : null)
                ?? throw new InvalidOperationException($"no element '{nameOrText}' on the screen");
        }

        private static bool IsShownAs(Element element, string nameOrText)
        {
            return (element is VisualElement v ? IsShown(v) : true)
                && (element.StyleId == nameOrText || Value(element) == nameOrText || (element as RadioButton)?.Content as string == nameOrText);
        }

        private static bool IsShown(VisualElement element)
        {
            for (Element e = element; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    return false;
            return true;
        }

        private static IEnumerable<Element> Children(Element element)
        {
            return ((IElementController)element).LogicalChildren;
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in Children(element))
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        private static IEnumerable<object> Items(IEnumerable source, bool grouped)
        {
            var items = source?.Cast<object>() ?? Enumerable.Empty<object>();
            return grouped ? items.SelectMany(group => ((IEnumerable)group).Cast<object>()) : items;
        }

        private string Screen()
        {
            var page = CurrentPage;
            var text = new StringBuilder();
            text.AppendLine($"== {page.Title} ({page.GetType().Name})");
            foreach (var item in page.ToolbarItems)
                text.AppendLine($"[toolbar] {Value(item)}");
            Write(text, page, 0);
            return text.ToString();
        }

        private void Write(StringBuilder text, Element element, int depth)
        {
            foreach (var child in Children(element))
                WriteElement(text, child, depth);
        }

        private void WriteElement(StringBuilder text, Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var value = Value(element);
            bool show = value != null || !string.IsNullOrEmpty(element.StyleId);
            if (show)
                text.AppendLine($"{new string(' ', depth * 2)}{element.GetType().Name}{(string.IsNullOrEmpty(element.StyleId) ? "" : " #" + element.StyleId)}{(value == null ? "" : ": " + value)}");
            if (element is ItemsView || element is ListView)
                WriteItems(text, element, depth + 1);
            else
                Write(text, element, show ? depth + 1 : depth);
        }

        private void WriteItems(StringBuilder text, Element list, int depth)
        {
            if ((list as StructuredItemsView)?.Header is View header)
                WriteElement(text, header, depth);
            bool grouped = IsGrouped(list);
            int index = 0;
            // Without grouping, the whole source is treated as one nameless group, and index keeps
            // counting across groups, so the numbers shown follow the same flat order that Pick
            // and Find use.
            foreach (var group in grouped ? Items(ItemsSource(list), false) : new object[] { ItemsSource(list) })
            {
                if (grouped)
                    text.AppendLine($"{new string(' ', depth * 2)}[group] {RowText(CreateRow(list, group, (list as GroupableItemsView)?.GroupHeaderTemplate ?? ((ListView)list).GroupHeaderTemplate), group)}");
                foreach (var item in Items((IEnumerable)group, false))
                    text.AppendLine($"{new string(' ', depth * 2)}[{index++}] {RowText(CreateRow(list, item, ItemTemplate(list)), item)}");
            }
            if (index == 0 && list is ItemsView { EmptyView: string empty })
                text.AppendLine($"{new string(' ', depth * 2)}{empty}");
            if ((list as StructuredItemsView)?.Footer is View footer)
                WriteElement(text, footer, depth);
        }

        private static IEnumerable ItemsSource(Element list) => list is ItemsView itemsView ? itemsView.ItemsSource : ((ListView)list).ItemsSource;

        private static DataTemplate ItemTemplate(Element list) => list is ItemsView itemsView ? itemsView.ItemTemplate : ((ListView)list).ItemTemplate;

        private static bool IsGrouped(Element list) => list is GroupableItemsView g ? g.IsGrouped : list is ListView l && l.IsGroupingEnabled;

        private static View CreateRow(Element list, object item, DataTemplate template)
        {
            var content = template is DataTemplateSelector selector ? selector.SelectTemplate(item, list).CreateContent() : template?.CreateContent();
            var row = content is ViewCell cell ? cell.View : content as View;
            if (row != null)
            {
                row.BindingContext = item;
                row.Parent = list;
            }
            return row;
        }

        private string RowText(View row, object item)
        {
            if (row == null)
                return item?.ToString();
            var rowText = new StringBuilder();
            if (Value(row) != null)
                rowText.AppendLine($"{row.GetType().Name}: {Value(row)}");
            Write(rowText, row, 0);
            return string.Join(" | ", rowText.ToString().Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0));
        }

        private static string Value(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.FormattedText?.ToString() ?? label.Text ?? "";
                case Button button:
                    return string.IsNullOrEmpty(button.Text) && button.ImageSource is FileImageSource icon ? icon.File : button.Text ?? "";
                case InputView input:
                    return input.Text ?? "";
                case RadioButton radio:
                    return $"{(radio.Content as string)} [{(radio.IsChecked ? "x" : " ")}]".Trim();
                case Switch toggle:
                    return toggle.IsToggled ? "on" : "off";
                case CheckBox checkBox:
                    return checkBox.IsChecked ? "checked" : "unchecked";
                case Slider slider:
                    return slider.Value.ToString();
                case Stepper stepper:
                    return stepper.Value.ToString();
                case Picker picker:
                    return picker.SelectedItem?.ToString() ?? "";
                case ToolbarItem item:
                    return item.Text ?? AutomationProperties.GetName(item);
                case ImageButton imageButton:
                    return (imageButton.Source as FileImageSource)?.File ?? "";
                case Span span:
                    return span.Text;
                default:
                    return null;
            }
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Media.Animation;

namespace MineRel
{
    /// <summary>
    /// TextBlock Select Behavior
    /// </summary>
    public class TextBlockSelectBehavior : Behavior<TextBlock>
    {
        /// <summary>
        /// Select Start Position
        /// </summary>
        private TextPointer StartSelectPosition = null;

        /// <summary>
        /// Select End Position
        /// </summary>
        private TextPointer EndSelectPosition = null;

        /// <summary>
        /// Parent Window
        /// </summary>
        private Window _window = null;

        /// <summary>
        /// Copy Target
        /// </summary>
        private string SelectedText = "";

        #region Method

        /// <summary>
        /// TextBlock Attached
        /// </summary>
        protected override void OnAttached()
        {
            // Every handler added here is removed in OnDetaching; keep both lists in step, or the
            // TextBlock keeps calling into a detached behavior.
            base.OnAttached();

            // Behavior Set
            AssociatedObject.Initialized += AssociatedObject_Initialized;
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
            AssociatedObject.MouseDown += AssociatedObject_MouseDown;
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
            AssociatedObject.MouseUp += AssociatedObject_MouseUp;
        }

        protected override void OnDetaching()
        {
            // Behavior Reset
            AssociatedObject.Initialized -= AssociatedObject_Initialized;
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
            AssociatedObject.MouseDown -= AssociatedObject_MouseDown;
            AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
            AssociatedObject.MouseUp -= AssociatedObject_MouseUp;
            // The window handlers go too, in case the TextBlock is still loaded.
            AssociatedObject_Unloaded(AssociatedObject, null);
            base.OnDetaching();
        }

        /// <summary>
        /// TextBlock Initialized
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_Initialized(object sender, EventArgs e)
        {
            // MouseIcon Set
            AssociatedObject.Cursor = Cursors.IBeam;
        }

        /// <summary>
        /// TextBlock Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Window Event Set
            _window = Window.GetWindow(AssociatedObject);
            // GetWindow returns null when the TextBlock is not inside a Window; then clicks
            // elsewhere don't clear the highlight and Ctrl+C does nothing.
            if (_window != null)
            {
                // Loaded can fire again after Unloaded; since Unloaded removes these handlers,
                // each load cycle keeps exactly one subscription.
                _window.PreviewMouseDown += _window_MouseDown;
                _window.PreviewKeyDown += _window_PreviewKeyDown;
            }
        }

        /// <summary>
        /// TextBlock Unloaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            // Window Event Reset
            if (_window != null)
            {
                _window.PreviewMouseDown -= _window_MouseDown;
                _window.PreviewKeyDown -= _window_PreviewKeyDown;
            }
        }
        #endregion

        #region Event

        /// <summary>
        /// Event:Window Mouse Down [Single] (Set Deselect State)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The preview sees every mouse-down in the window, also those a control handles, and
            // runs before the TextBlock's own. The highlight and SelectedText are cleared, so
            // Ctrl+C after a click elsewhere is left to the focused control. Double-clicks and
            // right-clicks are left alone so they don't wipe the selection they act on.
            if ((e.ClickCount == 1) && (StartSelectPosition != null) && (EndSelectPosition != null) && (e.RightButton != MouseButtonState.Pressed))
            {
                // Deselect Background
                TextRange range = new TextRange(AssociatedObject.ContentStart, AssociatedObject.ContentEnd);
                range.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(Colors.Transparent));
                SelectedText = "";
            }
        }

        /// <summary>
        /// Event:Window KeyDown Event(To treat more than one event as the same event)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+C Copy
            if ((e.Key == Key.C || e.ImeProcessedKey == Key.C) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                // Copy Check
                if (!string.IsNullOrEmpty(SelectedText))
                {
                    // ImeProcessedKey is checked too so Ctrl+C works while an IME is active;
                    // Modifiers must be exactly Control, so Ctrl+Shift+C is ignored.
                    Clipboard.SetText(SelectedText);
                    // Marking the preview event handled keeps a focused control in the window from
                    // also handling this Ctrl+C.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Event:Mouse Down(Single/Double/Right)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse Double Clicked
            if (e.ClickCount >= 2)
            {
                // Any multi-click (ClickCount 2 or more) highlights the whole text.
                SelectText(AssociatedObject.ContentStart, AssociatedObject.ContentEnd);
            }
            else
            {
                // Mouse Right Clicked
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    //Copy Check
                    if (!string.IsNullOrEmpty(SelectedText))
                    {
                        // The menu is offered only when there is something to copy; a right-click
                        // never starts or moves a selection.
                        ContextMenu contextMenu = new ContextMenu();

                        contextMenu.IsOpen = true;
                        MenuItem item = new MenuItem() { Header = "Copy" };
                        item.Click += Item_Click;

                        contextMenu.ItemsSource = new List<MenuItem> { item };
                    }
                }
                else
                {
                    // Capture keeps MouseMove and MouseUp arriving while dragging outside the
                    // TextBlock; if capture fails, no selection starts.
                    if (AssociatedObject.CaptureMouse())
                    {
                        // Get Start Select Position
                        Point point = e.GetPosition(AssociatedObject);
                        StartSelectPosition = AssociatedObject.GetPositionFromPoint(point, true);
                        // End equals start, so a click without a drag selects nothing.
                        EndSelectPosition = StartSelectPosition;
                    }
                }
            }
        }
        /// <summary>
        /// Event:Item Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(SelectedText))
            {
                // Copying from the menu also clears the highlight, but SelectedText is kept.
                Clipboard.SetText(SelectedText);

                // Deselect Background
                TextRange range = new TextRange(AssociatedObject.ContentStart, AssociatedObject.ContentEnd);
                range.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(Colors.Transparent));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Event:Mouse Move
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse Capture 
            if (AssociatedObject.IsMouseCaptured)
            {
                // Capture can be held while no start position was recorded; there is nothing to
                // extend then.
                if (StartSelectPosition == null)
                {
                    return;
                }

                // Get Current Select Position
                Point point = e.GetPosition(AssociatedObject);
                TextPointer selectPosition = AssociatedObject.GetPositionFromPoint(point, true);

                // Deselect Selected Byte
                var selectRange = new TextRange(StartSelectPosition, selectPosition);
                // A shorter range than before means the drag moved back, and a drag across the
                // start leaves the old span on the other side; either way the span between the
                // new end and the old end is cleared before the rest is repainted.
                if (selectRange.Text.Length < SelectedText.Length
                    || (EndSelectPosition != null && Math.Sign(selectPosition.CompareTo(StartSelectPosition)) != Math.Sign(EndSelectPosition.CompareTo(StartSelectPosition))))
                {
                    if (EndSelectPosition != null)
                    {
                        // Deselect Background
                        var srange = new TextRange(selectPosition, EndSelectPosition);
                        srange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(Colors.Transparent));
                    }
                }

                // Save End Select Position
                EndSelectPosition = selectPosition;

                // Select Text
                selectRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(Colors.PaleTurquoise));

                // Copy Target
                SelectedText = selectRange.Text;
            }
        }

        /// <summary>
        /// Event:Mouse Up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse Capture
            if (AssociatedObject.IsMouseCaptured)
            {
                // Get End Select Position
                Point point = e.GetPosition(AssociatedObject);
                // The final end comes from the release point, not from the last MouseMove.
                EndSelectPosition = AssociatedObject.GetPositionFromPoint(point, true);

                // Select Text
                SelectText(StartSelectPosition, EndSelectPosition);

                // Release Capture Mouse
                AssociatedObject.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Select Text
        /// </summary>
        /// <param name="start">Range:Start</param>
        /// <param name="end">Range:End</param>
        private void SelectText(TextPointer start, TextPointer end)
        {
            TextRange range = new TextRange(start, end);
            range.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(Colors.PaleTurquoise));
            // SelectedText is what Ctrl+C and the Copy menu item put on the clipboard.
            SelectedText = range.Text;
        }
        #endregion
    }
}

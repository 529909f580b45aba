// Stand-in for Acr.UserDialogs: the loading indicator, prompts and confirms the app shows. An
// open prompt or confirm waits until whoever plays the user answers it; it never answers itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        private readonly List<object> _Open = new List<object>();

        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>The title of the loading indicator shown, null while none is.</summary>
        public string Loading { get; private set; }

        /// <summary>The topmost unanswered PromptConfig or ConfirmConfig, null while none is open.</summary>
        public object Current
        {
            get
            {
                lock (_Open)
                {
                    return _Open.LastOrDefault();
                }
            }
        }

        public void ShowLoading(string title = null)
        {
            Loading = title ?? "";
        }

        public void HideLoading()
        {
            Loading = null;
        }

        public void Prompt(PromptConfig config)
        {
            Open(config);
        }

        public void Confirm(ConfirmConfig config)
        {
            Open(config);
        }

        /// <summary>
        /// Answers the topmost open dialog as the user would: OK (with the text typed into a
        /// prompt, its Text when null) or Cancel.
        /// </summary>
        public void Answer(bool ok, string text = null)
        {
            object open;
            lock (_Open)
            {
                open = _Open.LastOrDefault() ?? throw new InvalidOperationException("No dialog is open.");
                _Open.RemoveAt(_Open.Count - 1);
            }
            if (open is PromptConfig prompt)
            {
                prompt.OnAction?.Invoke(new PromptResult(ok, text ?? prompt.Text));
            }
            else
            {
                ((ConfirmConfig)open).OnAction?.Invoke(ok);
            }
        }

        private void Open(object config)
        {
            lock (_Open)
            {
                _Open.Add(config);
            }
        }
    }

    public enum InputType
    {
        Default,
        Name,
        Number,
        Email,
        EmailAddress
    }

    public class PromptConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; }

        public string CancelText { get; set; }

        public string Placeholder { get; set; }

        public string Text { get; set; }

        public int? MaxLength { get; set; }

        public InputType InputType { get; set; }

        public Action<PromptResult> OnAction { get; set; }

        public PromptConfig SetText(string text)
        {
            Text = text;
            return this;
        }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }

        public string Text { get; }

        public string Value => Text;
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; }

        public string CancelText { get; set; }

        public Action<bool> OnAction { get; set; }
    }
}

/*
 * Defines a custom question that renders a button which opens a bootbox modal with an iframe
 * showing a configured URL. The URL, button text, size and title are read from props by GUID, and
 * WriteHtml emits the markup and an inline script. Closing the modal changes a hidden key field
 * and calls triggerRefresh. UpdateAttributes ignores posted values and writes the current time to
 * the single output. FrameUrl and JsStringEncode guard the strings embedded in the generated
 * script.
 */
using Intelledox.Extension.CustomQuestion;
using Intelledox.QAWizard;
using Intelledox.Common;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace ModalCustomQuestion
{
    public class ModalCustomQuestion : CustomQuestionExtension
    {
        public override ExtensionIdentity ExtensionIdentity { get; protected set; } = new ExtensionIdentity() { Id = new Guid("9175e5b5-e974-4958-85cd-4dba1fca553f"), Name = "Modal Question" };

        /// <summary>
        /// These GUIDs key the attributes read in WriteHtml and the output written in
        /// UpdateAttributes, so they must match the ids declared in GetAvailableInputs and
        /// GetAvailableOutputs.
        /// </summary>
        private Guid _Attributes_URL = new Guid("22572bba-7679-4b98-805a-213e662a883b");
        private Guid _Attributes_Modal_Size = new Guid("868aaa9d-da6b-47d9-86c1-1808005589a6");
        private Guid _Attributes_Button_Text = new Guid("a439c14a-d074-4a17-86f4-23a2a0344409");
        private Guid _Attributes_Modal_Title = new Guid("60784d7d-1f83-4bc7-b180-6ada073d3d7b");
        private Guid _Outputs_Key = new Guid("a7adc054-1331-428f-a67a-dda50ce5081d");

        /// <summary>
        /// Declares four inputs. Only URL and button text are required; an empty size falls to the
        /// default branch in WriteHtml.
        /// </summary>
        public override List<AvailableInput> GetAvailableInputs()
        {
            return new List<AvailableInput>()
            {
                new AvailableInput()
                {
                    Id = _Attributes_URL,
                    Name = "URL to Open*",
                    Required = true
                },
                new AvailableInput()
                {
                    Id = _Attributes_Button_Text,
                    Name = "Button Text*",
                    Required = true
                },
                new AvailableInput()
                {
                    Id = _Attributes_Modal_Size,
                    Name = "Size sm|lg|xl",
                },
                new AvailableInput()
                {
                    Id = _Attributes_Modal_Title,
                    Name = "Title",
                }
            };
        }

        /// <summary>
        /// The one output is a string, filled by UpdateAttributes.
        /// </summary>
        public override List<AvailableOutput> GetAvailableOutputs()
        {
            return new List<AvailableOutput>()
            {
                new AvailableOutput()
                {
                    Id = _Outputs_Key,
                    Name = "Returned Value",
                    OutputType = Intelledox.Model.CustomQuestionOutputType.String
                }
            };
        }

        /// <summary>
        /// The resource name joins the namespace and file name, and each property read loads the
        /// whole embedded stream again.
        /// </summary>
        public override byte[] Icon16x16Png { get { return IconHelper.GetResourceBytes("ModalCustomQuestion.Question16.png"); } }

        public override byte[] Icon48x48Png { get { return IconHelper.GetResourceBytes("ModalCustomQuestion.Question48.png"); } }

        /// <summary>
        /// Writing DateTime.Now gives the output a new value on each update, whatever was posted.
        /// </summary>
        public override void UpdateAttributes(string controlPrefix, NameValueCollection postedFormValues, CustomQuestionProperties props)
        {
            props.UpdateAttribute(_Outputs_Key, System.DateTime.Now.ToString());
        }

        public override void WriteHtml(string controlPrefix, CustomQuestionProperties props, TextWriter writer)
        {
            string _inputRequestURI = "/Produce";

            // Every id and name carries controlPrefix so several instances on one page don't
            // collide.
            writer.WriteLine(@"<input type=""hidden"" id=""" + controlPrefix + @"_key"" name=""" + controlPrefix + @"_key"" />");
            writer.WriteLine(@"<button type=""button"" name=""" + controlPrefix + @"_openModal"" style=""text-align:center;"" id=""" + controlPrefix + @"_openModal"" class=""btn btn-primary"">" + HtmlParsing.Sanitize(props.GetAttributeString(_Attributes_Button_Text)) + @"</button>");

            string _bootboxPath = _inputRequestURI + "/scripts/bootbox.js";
            writer.Write(@"<script type=""text/javascript"" src=""" + _bootboxPath + @"""></script>" + "\n");

            writer.WriteLine(@"<script type=""text/javascript"">");
            var modalSize = props.GetAttributeString(_Attributes_Modal_Size);
            // Each click builds a fresh dialog, so no dialog state carries over between openings.
            writer.WriteLine(@"$('#" + controlPrefix + "_openModal').on('click', function () {");
            // The loading span stays visible until the iframe raises load, when iframeReady fades
            // it out.
            writer.WriteLine(@"var " + controlPrefix + @"_html = '<span id=""" + controlPrefix + @"_modalLoad""><h5>Loading...</h5><div class=progress><div class=""progress-bar progress-bar-striped active"" style=""width: 100%""></div></div></span>'+");
            // The URL is checked by FrameUrl, HTML-encoded for the src attribute, then escaped
            // because it sits inside a single-quoted JS string.
            writer.WriteLine(@"                         '<iframe id=""" + controlPrefix + "_iframe" + @"""" + @" class=""embed-responsive-item"" frameborder=0" + @" src=""" + JsStringEncode(WebUtility.HtmlEncode(FrameUrl(props.GetAttributeString(_Attributes_URL)))) + @"""" + @" style=""width:100%;height:75vh;display:block;""/>';");
            // iframeReady is a function declaration, so it is hoisted and already defined when
            // passed to on('load').
            writer.WriteLine(@"var " + controlPrefix + @"_message = $(" + controlPrefix + @"_html)");
            writer.WriteLine(@"    .on('load', iframeReady);");
            writer.WriteLine(@"    function iframeReady() {");
            writer.WriteLine(@"         $('#" + controlPrefix + @"_modalLoad').fadeOut();");
            writer.WriteLine(@"    }");
            // show: false lets the event handlers be attached before the dialog is shown at the
            // end.
            writer.WriteLine(@"var dialog = bootbox.dialog({");
            writer.WriteLine(@"   show: false,");
            // The title is sanitized, then escaped to fit inside the double-quoted JS string.
            writer.WriteLine(@"   title: """ + JsStringEncode(HtmlParsing.Sanitize(props.GetAttributeString(_Attributes_Modal_Title))) + @""",");
            writer.WriteLine(@"   message: " + controlPrefix + @"_message,");
            writer.WriteLine(@"   onEscape: true,");
            // "sm" maps to small; "lg", "xl", empty and any other value all map to large.
            switch (modalSize)
            {
                case "sm":
                    writer.WriteLine(@"size: 'small',");
                    break;
                case "lg":
                    writer.WriteLine(@"size: 'large',");
                    break;
                case "xl":
                    writer.WriteLine(@"size: 'large',");
                    break;
                default:
                    writer.WriteLine(@"size: 'large',");
                    break;
            }
            writer.WriteLine(@"   backdrop: true,");
            writer.WriteLine(@"   closeButton: true");
            writer.WriteLine(@"  });");
            writer.WriteLine(@" dialog.on(""shown.bs.modal"", function () {");
            writer.WriteLine(@" });");
            writer.WriteLine(@" dialog.on(""hidden.bs.modal"", function () {");
            // val() returns a string, so +1 appends a character: "" becomes "1", then "11", giving
            // a new value on every close before the refresh.
            writer.WriteLine(@"   var newKey = $('#" + controlPrefix + @"_key').val() +1;");
            writer.WriteLine(@"   $('#" + controlPrefix + @"_key').val(newKey);");
            writer.WriteLine(@"   triggerRefresh();");
            writer.WriteLine(@" });");
            writer.WriteLine(@" dialog.modal(""show"");");
            writer.WriteLine(@"});");
            writer.WriteLine("</script>");
        }

        /// <summary>
        /// Returns about:blank only when the trimmed value parses as an absolute URI whose scheme
        /// is neither http nor https, such as one starting with javascript:. Null, empty and
        /// non-absolute values come back unchanged and untrimmed.
        /// </summary>
        private static string FrameUrl(string url)
        {
            Uri uri;
            if (!string.IsNullOrEmpty(url) && Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri)
                && uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                return "about:blank";
            }
            return url;
        }

        /// <summary>
        /// Returns an empty string for null or empty input. Otherwise it copies the value, escaping
        /// control characters, backslash, both quotes, angle brackets, ampersand and the two
        /// Unicode line separators.
        /// </summary>
        private static string JsStringEncode(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c < 0x20 || c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                {
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}

/*
 * Runs the modal question through the host's calls: design-time metadata, the icon bytes,
 * rendering with WriteHtml for the prefix "q1", and postback with UpdateAttributes. The Render
 * helper is shared by the HTML tests and turns positional values into question properties. Most
 * checks are exact substring matches on the rendered markup and script, so a change in spacing or
 * quoting breaks them.
 */
using Intelledox.Model;
using Intelledox.QAWizard;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Xunit;

namespace ModalCustomQuestion.Tests
{
    public class ModalCustomQuestionTests
    {
        private readonly ModalCustomQuestion _question = new ModalCustomQuestion();

        /// <summary>
        /// Values are matched to inputs by index, so the arguments follow the order of
        /// GetAvailableInputs; this holds only while there are at most four inputs. A null value is
        /// skipped, which leaves that attribute unset.
        /// </summary>
        private string Render(string url, string buttonText, string size, string title)
        {
            var props = new CustomQuestionProperties();
            var values = new[] { url, buttonText, size, title };
            var inputs = _question.GetAvailableInputs();
            for (int i = 0; i < inputs.Count; i++)
            {
                if (values[i] != null)
                {
                    props.UpdateAttribute(inputs[i].Id, values[i]);
                }
            }
            var writer = new StringWriter();
            _question.WriteHtml("q1", props, writer);
            return writer.ToString();
        }

        [Fact]
        public void DesignListsIdentityInputsAndOutput()
        {
            Assert.Equal("Modal Question", _question.ExtensionIdentity.Name);
            Assert.Equal(new Guid("9175e5b5-e974-4958-85cd-4dba1fca553f"), _question.ExtensionIdentity.Id);
            var inputs = _question.GetAvailableInputs();
            Assert.Equal(new[] { "URL to Open*", "Button Text*", "Size sm|lg|xl", "Title" }, inputs.Select(i => i.Name));
            Assert.Equal(new[] { true, true, false, false }, inputs.Select(i => i.Required));
            var output = Assert.Single(_question.GetAvailableOutputs());
            Assert.Equal("Returned Value", output.Name);
            Assert.Equal(CustomQuestionOutputType.String, output.OutputType);
        }

        [Fact]
        public void IconsArePngsOfTheirSize()
        {
            // Each icon is paired with the pixel size it is expected to have.
            foreach (var (png, size) in new[] { (_question.Icon16x16Png, 16), (_question.Icon48x48Png, 48) })
            {
                // The first four bytes of any PNG are 0x89 followed by the letters PNG.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
                // A PNG has an 8-byte signature, then the IHDR chunk's 4-byte length and 4-byte
                // type, so bytes 16 to 19 hold the width as a big-endian integer. For example, 16
                // pixels is stored as 00 00 00 10.
                Assert.Equal(size, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
                Assert.Equal(size, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
            }
        }

        [Fact]
        public void WriteHtmlRendersButtonAndModal()
        {
            string html = Render("https://example.org/form", "Open form", "sm", "Details");
            // The hidden field's name is the prefix plus "_key", and UpdateAttributes reads that
            // same name back on postback.
            Assert.Contains(@"<input type=""hidden"" id=""q1_key"" name=""q1_key"" />", html);
            Assert.Contains(@"class=""btn btn-primary"">Open form</button>", html);
            Assert.Contains(@"src=""https://example.org/form""", html);
            Assert.Contains(@"class=""progress-bar progress-bar-striped active"" style=""width: 100%""", html);
            Assert.Contains(@"title: ""Details"",", html);
            // The "sm" size input comes out as 'small' in the script.
            Assert.Contains("size: 'small',", html);
        }

        [Fact]
        public void UpdateAttributesSetsReturnedValueToNow()
        {
            var props = new CustomQuestionProperties();
            // The lower bound is moved back one second, so a time parsed back from text with less
            // precision than DateTime.Now still falls inside the range.
            DateTime before = DateTime.Now.AddSeconds(-1);
            _question.UpdateAttributes("q1", new NameValueCollection { { "q1_key", "1" } }, props);
            DateTime returned = DateTime.Parse(props.GetAttributeString(_question.GetAvailableOutputs()[0].Id));
            Assert.InRange(returned, before, DateTime.Now);
        }

        [Fact]
        public void OnlyHttpOrRelativeUrlsAreFramed()
        {
            // A javascript: URL is framed as about:blank, while a relative path is kept as given.
            Assert.Contains(@"src=""about:blank""", Render("javascript:alert(1)", "Go", null, null));
            Assert.Contains(@"src=""forms/page""", Render("forms/page", "Go", null, null));
        }

        [Fact]
        public void UnsafeMarkupIsSanitizedAndQuotesEscaped()
        {
            string html = Render("https://example.org", "<script>alert(1)</script>Go", null, @"<img src=x onerror=alert(2)>It's ""here""");
            // The script element and the onerror attribute are both stripped, so "alert" appears
            // nowhere in the output.
            Assert.DoesNotContain("alert", html);
            Assert.Contains(">Go</button>", html);
            Assert.Contains(@"It\u0027s \u0022here\u0022", html);
        }

        [Fact]
        public void UnsetSizeAndTitleRenderLarge()
        {
            string html = Render("https://example.org", "Go", null, null);
            // An unset title gives an empty string, and an unset size falls back to 'large'.
            Assert.Contains(@"title: """",", html);
            Assert.Contains("size: 'large',", html);
        }
    }
}

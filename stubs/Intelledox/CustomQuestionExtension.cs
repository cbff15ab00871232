// Stand-in for the Intelledox Infiniti extension SDK: only the members ModalCustomQuestion uses.
using Intelledox.QAWizard;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace Intelledox.Extension.CustomQuestion
{
    public abstract class CustomQuestionExtension
    {
        public abstract ExtensionIdentity ExtensionIdentity { get; protected set; }

        public abstract List<AvailableInput> GetAvailableInputs();

        public abstract List<AvailableOutput> GetAvailableOutputs();

        public abstract byte[] Icon16x16Png { get; }

        public abstract byte[] Icon48x48Png { get; }

        public abstract void UpdateAttributes(string controlPrefix, NameValueCollection postedFormValues, CustomQuestionProperties props);

        public abstract void WriteHtml(string controlPrefix, CustomQuestionProperties props, TextWriter writer);
    }

    public class ExtensionIdentity
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class AvailableInput
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool Required { get; set; }
    }

    public class AvailableOutput
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Intelledox.Model.CustomQuestionOutputType OutputType { get; set; }
    }
}

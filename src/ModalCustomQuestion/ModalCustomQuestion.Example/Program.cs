// Plays the host's (Infiniti's) part: registers the question, renders it for prefix "q1", then posts back.
using Intelledox.QAWizard;
using System;
using System.Collections.Specialized;

namespace ModalCustomQuestion.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var question = new ModalCustomQuestion();
            Console.WriteLine("Extension: " + question.ExtensionIdentity.Name + " (" + question.ExtensionIdentity.Id + ")");
            var inputs = question.GetAvailableInputs();
            foreach (var input in inputs)
            {
                Console.WriteLine("Input: " + input.Name + (input.Required ? " (required)" : ""));
            }
            var outputs = question.GetAvailableOutputs();
            foreach (var output in outputs)
            {
                Console.WriteLine("Output: " + output.Name + " (" + output.OutputType + ")");
            }
            Console.WriteLine("Icons: " + question.Icon16x16Png.Length + " and " + question.Icon48x48Png.Length + " bytes");

            var props = new CustomQuestionProperties();
            // Inputs are filled from the command-line arguments by position, so the arguments must
            // follow the order of GetAvailableInputs. A missing argument becomes null.
            for (int i = 0; i < inputs.Count; i++)
            {
                string value = i < args.Length ? args[i] : null;
                // A required input that is missing or empty ends the run with exit code 1 before
                // any HTML is written. With the inputs the tests expect, passing only a URL fails
                // on Button Text.
                if (inputs[i].Required && string.IsNullOrEmpty(value))
                {
                    Console.Error.WriteLine("Missing required input: " + inputs[i].Name);
                    return 1;
                }
                props.UpdateAttribute(inputs[i].Id, value);
            }

            question.WriteHtml("q1", props, Console.Out);

            // Simulates the postback. The field is named with the prefix plus "_key", matching the
            // hidden input that WriteHtml renders, and afterwards the first output holds the
            // returned value.
            question.UpdateAttributes("q1", new NameValueCollection { { "q1_key", "1" } }, props);
            Console.WriteLine(outputs[0].Name + ": " + props.GetAttributeString(outputs[0].Id));
            return 0;
        }
    }
}

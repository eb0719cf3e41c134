using System;
using System.Text;
using Zalvetor.PhoneFilter.Data.Definition;
using Common.Resources;
using Zalvetor.PhoneFilter.Data;

namespace Zalvetor.PhoneFilter.Client.Utils.Tacs
{
    public class TacQuestion : IQuestion, IHasLegacyId
    {
        public Guid Id
        {
            // Fixed Id, so this question is the same on every run.
            get { return new Guid("395AD046-CC70-4D43-8D80-56C03015AA3C"); }
        }

        public string Name
        {
            get { return ResourceService.GetString("MainWindow_Tac"); }
        }

        public string Key
        {
            // Matches the help text resource Questions_HelpTexts_TAC.
            get { return "TAC"; }
            // Assigned values are ignored, so Key is always "TAC".
            set { }
        }

        public uint LegacyId { get; set; }
    }
}

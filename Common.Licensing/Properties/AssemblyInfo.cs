using Common.Resources;

[assembly: AssemblyResource("Properties.Resources")]

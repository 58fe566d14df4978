namespace SourceCutter { class Program { static void Main() {} } }

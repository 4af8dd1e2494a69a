using System.Reflection;
using RecoveRx;
using Xunit;

namespace RecoveRx.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void EveryTextIsFilledFromTheEmbeddedStrings()
        {
            Language language = new Language();
            foreach (FieldInfo field in typeof(Language).GetFields())
            {
                Assert.False(string.IsNullOrEmpty((string)field.GetValue(language)), field.Name);
            }
        }
    }
}

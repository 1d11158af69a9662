/*
 * Unit tests for three framework helpers: looking up enum display texts in both directions,
 * formatting and checking SNILS numbers and organization codes, and a message list that sorts its
 * items and renders them as XML and HTML. Each test class stands alone and shares no state with
 * the others. The message-list test also relies on SectionEnum display texts, which it reads back
 * through the section attribute of the XML.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using UniversalQuery.Entities.Validations;
using UniversalQuery.Framework;
using UniversalQuery.Validation;
using Xunit;

namespace Framework.Tests
{
    public class EnumHelperTests
    {
        /// <summary>
        /// A local enum for checking reverse lookup: Light carries a display name only, while Dark
        /// carries both a name and a description.
        /// </summary>
        private enum Shade
        {
            [Display(Name = "Светлый")] Light,
            [Display(Name = "Тёмный", Description = "Тёмный цвет")] Dark
        }

        [Fact]
        public void DescriptionsAndBack()
        {
            // Block1 round-trips: Description gives the display text, and EnumByDescription maps
            // that exact text back to the member.
            Assert.Equal("1. Сведения об организации", SectionEnum.Block1.Description());
            Assert.Equal(SectionEnum.Block1, "1. Сведения об организации".EnumByDescription<SectionEnum>());
            Assert.Contains("Проверка СНИЛС", EnumHelper.Descriptions<SectionEnum>());
            // An alias shows the description of the member it stands for.
            Assert.Equal(SectionEnum.NotTrueSnils.Description(), SectionEnum.StructError.Description());
            // A member with a name alone is passed over.
            Assert.Equal(Shade.Dark, "Тёмный цвет".EnumByDescription<Shade>());
        }
    }

    public class SnilsHelperTests
    {
        [Fact]
        public void FormatMatchAndChecksum()
        {
            // ToFormat takes eleven digits and groups them 3-3-3, then a space, then 2. Passing
            // true gives the all-dash form, and it also accepts input written with spaces.
            Assert.Equal("112-233-445 95", SnilsHelper.ToFormat("11223344595"));
            Assert.Equal("112-233-445-95", SnilsHelper.ToFormat("112 233 445 95", true));
            // IsMatch accepts only the layout with a space before the last two digits, so the
            // all-dash form produced by ToFormat(..., true) is rejected.
            Assert.True(SnilsHelper.IsMatch("112-233-445 95"));
            Assert.False(SnilsHelper.IsMatch("112-233-445-95"));

            // TryValid reports two things: its return value says whether the text could be checked
            // at all, and failed says whether the checksum mismatched. Changing the last digit
            // from 95 to 96 keeps the return true but sets failed, and a one-character string
            // returns false.
            Assert.True(SnilsHelper.TryValid("112-233-445 95", out var failed));
            Assert.False(failed);
            Assert.True(SnilsHelper.TryValid("112-233-445 96", out failed));
            Assert.True(failed);
            Assert.False(SnilsHelper.TryValid("1", out failed));
        }

        [Fact]
        public void OrganizationCodeFormat()
        {
            // Organization codes are twelve digits grouped 3-3-6. A shorter code that already has
            // dashes yields the fixed error text instead of an exception.
            Assert.Equal("087-001-000123", OrganizationHelper.ToFormat("087001000123"));
            Assert.Equal("Не верный формат", OrganizationHelper.ToFormat("087-001"));
        }
    }

    public class MsgListTests
    {
        [Fact]
        public void SortsAndRendersXmlAndHtml()
        {
            var list = new MsgList();
            list.Add(SectionEnum.NotTrueSnils, "Контрольная сумма", MsgType.Error);
            list.Add(SectionEnum.Block1, "Нет организации");

            // The result is not in insertion order: the Block1 message was added second but comes
            // first after Sort.
            var sorted = list.Sort();
            Assert.Equal(new[] { "Нет организации", "Контрольная сумма" }, sorted.Select(m => m.Text));

            var xml = sorted.GetXDoc();
            // The root element is Errors, with one MsgItem per message. Level and section are
            // attributes, section holds the section's description, and the message text is the
            // element text.
            var item = xml.SelectSingleNode("/Errors/MsgItem[@level='Error']");
            Assert.Equal("Проверка СНИЛС", item.Attributes["section"].Value);
            Assert.Equal("Контрольная сумма", item.InnerText);

            var html = sorted.GetHtml("Список будущих пенсионеров", "087-001.dbf");
            Assert.Contains("Список будущих пенсионеров", html);
            Assert.Contains("087-001.dbf", html);
            Assert.Contains("Проверка СНИЛС", html);
            Assert.Contains("Нет организации", html);
        }
    }
}

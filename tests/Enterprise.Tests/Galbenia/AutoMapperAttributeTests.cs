/*
 * Checks Galbenia.AutoMappers. Attributes on the output types declare their maps: MapFrom renames
 * a member, and ScanProperty picks up the nested line map. A map that no attribute declares has to
 * come from the configuration the caller passes to GalbeniaObjectMapper.Map.
 */
using System.Collections.Generic;
using Galbenia.AutoMappers;
using Xunit;

namespace Enterprise.Tests.Galbenia
{
    /// <summary>
    /// Galbenia.AutoMappers: maps declared by CreateMapFrom/MapFrom, nested maps found by
    /// ScanProperty, and the configuration a caller adds.
    /// </summary>
    public class AutoMapperAttributeTests
    {
        public class BillEntity { public int ID { get; set; } public string Name { get; set; } public List<LineEntity> Lines { get; set; } }
        public class LineEntity { public decimal Qty { get; set; } }
        public class OtherLine { public decimal Qty { get; set; } }

        /// <summary>
        /// ScanProperty lets Lines map through LineOutput's own CreateMapFrom. MapFrom copies ID
        /// into BillNumberId.
        /// </summary>
        [CreateMapFrom(false, typeof(BillEntity), ScanProperty = true)]
        public class BillOutput { [MapFrom("ID")] public int BillNumberId { get; set; } public string Name { get; set; } public List<LineOutput> Lines { get; set; } }

        [CreateMapFrom(typeof(LineEntity))]
        public class LineOutput { public decimal Qty { get; set; } }

        /// <summary>
        /// OtherLine has no attribute pointing at LineOutput, so Holder cannot be mapped until the
        /// caller adds that map.
        /// </summary>
        public class Holder { public OtherLine Line { get; set; } }
        public class HolderOutput { public LineOutput Line { get; set; } }

        [Fact]
        public void AttributesRenameMembersAndMapNestedLines()
        {
            var entity = new BillEntity { ID = 5, Name = "n", Lines = new List<LineEntity> { new LineEntity { Qty = 2 } } };

            var output = CreateMapperExtensions.MapTo<BillEntity, BillOutput>(entity);

            Assert.Equal((5, "n", 2m), (output.BillNumberId, output.Name, output.Lines[0].Qty));
            // A null source gives null, not an empty output.
            Assert.Null(CreateMapperExtensions.MapTo<BillEntity, BillOutput>(null));
        }

        [Fact]
        public void CallerConfigurationAddsTheMapsTheAttributesLack()
        {
            var holder = new Holder { Line = new OtherLine { Qty = 3 } };

            // The caller's configuration adds the OtherLine to LineOutput map for this call only.
            var output = new GalbeniaObjectMapper().Map<HolderOutput>(holder, cfg => cfg.CreateMap<OtherLine, LineOutput>());

            Assert.Equal(3m, output.Line.Qty);
        }
    }
}

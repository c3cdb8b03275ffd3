// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.Spreadsheet;

namespace GrapeCity.CalcEngine
{
    /// <summary>
    /// The calculation settings of a workbook set. Evaluation itself is handed on to ClosedXML,
    /// which recalculates a formula when a cell it reads changes.
    /// </summary>
    public partial class CalculationEngine
    {
        private readonly WorkbookSet _workbookSet;

        internal CalculationEngine(WorkbookSet workbookSet)
        {
            _workbookSet = workbookSet;
            Calculation = Calculation.Automatic;
        }

        public CalcFeatures CalcFeatures { get; set; }

        public bool CalculationOnDemand { get; set; }

        public Calculation Calculation { get; set; }

        public ReferenceStyle ReferenceStyle { get; }

        public EvaluationContext EvaluationContext { get; } = new EvaluationContext();

        /// <summary>Recalculates volatile formulas (NOW, TODAY, RAND, ...): ClosedXML recalculates them with the rest.</summary>
        public void TriggerVolatileCells()
        {
            if (Calculation != Calculation.Manual)
            {
                Recalculate();
            }
        }

        /// <summary>Recalculates every workbook of the set.</summary>
        public void Recalculate()
        {
            foreach (Workbook workbook in _workbookSet.Workbooks)
            {
                workbook.Calculate();
            }
        }
    }
}

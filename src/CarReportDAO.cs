/*
 * Wraps report queries over SQL functions in the dbo schema for vehicle registrations, checkups,
 * deregistrations, supervision and transport tax, and maps each result set onto a view class. Most
 * methods first pass their date bounds through DateHelper.StartOfDay for a period start and
 * DateHelper.EndOfDay for a period end or a single as-of date. They then hand a SQL template with
 * {n} placeholders, plus the matching arguments, to the shared _unitOfWork from AbstractDAO. Most
 * methods are a single query, but ReportKCH1Consolidated with details adds totals and numbering in
 * memory, ReportPlanCheckup concatenates two queries, and the ReportKCH1 family builds a fixed
 * table by issuing one single-row query per row. The class keeps no state besides the unit of
 * work, so its methods can be called in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
	/// <summary>
	/// Класс доступа к данным для работы с отчетами по регистрации
	/// </summary>
	public class CarReportDAO : AbstractDAO
	{
		/// <summary>
		/// Takes the unit of work that every query here runs through; the base class holds it as
		/// _unitOfWork, and this class adds no other state.
		/// </summary>
		public CarReportDAO(UnitOfWorkBase unitOfWork)
			: base(unitOfWork) { }

		/// <summary>
		/// Checkups within a period. The start goes through StartOfDay and the end through
		/// EndOfDay, then both go to fnReportCheckup together with the inspectorate id, which is
		/// nullable and passed on as is. Rows come back sorted by inspectorate code, then by name.
		/// </summary>
		public List<CheckupReportView> ReportCheckup(long? inspectorate_Id, DateTime? startReportDate, DateTime? endReportDate)
		{
			startReportDate = DateHelper.StartOfDay(startReportDate);
			endReportDate = DateHelper.EndOfDay(endReportDate);
			return _unitOfWork.ExecuteQuery<CheckupReportView>(
				"SELECT * FROM dbo.fnReportCheckup ({0}, {1}, {2}) ORDER BY InspectorateCode, Name",
				inspectorate_Id, startReportDate, endReportDate).ToList();
		}

		/// <summary>
		/// Vehicles by owner as of one date. Both branches call the same function with the same
		/// arguments. isCarOnInspection only inserts AddressObjectName between InspectorateCode and
		/// Name in the ORDER BY, so owners are grouped by address within each inspectorate.
		/// </summary>
		public List<CarReportView> ReportCarByOwner(long? inspectorate_Id, DateTime? reportDate, bool isCarOnInspection = false)
		{
			// A single end-of-day bound is used because this report takes one as-of date rather
			// than a period.
			reportDate = DateHelper.EndOfDay(reportDate);
			if (isCarOnInspection)
			{
				return _unitOfWork.ExecuteQuery<CarReportView>(
				"SELECT * " +
				"FROM dbo.fnReportCarByOwner ({0}, {1}) ORDER BY InspectorateCode,AddressObjectName, Name",
				inspectorate_Id, reportDate).ToList();
			}
			return _unitOfWork.ExecuteQuery<CarReportView>(
			"SELECT * " +
			"FROM dbo.fnReportCarByOwner ({0}, {1}) ORDER BY InspectorateCode, Name",
			inspectorate_Id, reportDate).ToList();
		}

		/// <summary>
		/// Consolidated KCH1 report over a period, filtered by isApk and isFL. Without details, the
		/// summary function is read as is, with TempNumber set to 0 in SQL. With details, the
		/// detail function is read and each inspectorate gets an extra total row built in memory.
		/// Both branches return the same view type, so callers can treat the results alike.
		/// </summary>
		public List<ReportKCH1ConsolidatedView> ReportKCH1Consolidated(DateTime? beginDate, DateTime? endDate, bool isApk, bool isFL, bool withDetails)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			if (withDetails)
			{
				// The function's first argument is a literal NULL, so only the period and the two
				// flags vary; the summary and Var3 queries below follow the same pattern.
				var resultDetails = _unitOfWork.ExecuteQuery<ReportKCH1ConsolidatedView>(
						"SELECT * " +
					"FROM dbo.fnReportKCH1ConsolidatedDetails (NULL, {0}, {1}, {2}, {3}) ORDER BY InspectorateCode",
						beginDate, endDate, isApk, isFL).ToList();
				// The groups are taken from the detail rows before any total row is appended, so
				// each inspectorate code gets exactly one total row, and later iterations never
				// see a total as a group of its own.
				foreach (var group in resultDetails.GroupBy(x => x.InspectorateCode).ToList())
				{
					// Total row for one inspectorate. TempNumber 0 makes it sort ahead of its
					// detail rows, and the name is copied from the first detail row with that code
					// (a group is never empty). Every counter column is the sum of that column
					// over the group's rows. A counter added to the view must also be added here,
					// or it will be left out of the total.
					var totalRow = new ReportKCH1ConsolidatedView()
					{
						InspectorateCode = group.Key,
						InspectorateName = resultDetails.First(x => x.InspectorateCode == group.Key).InspectorateName,
						TempNumber = 0,
						RowTotal1 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.RowTotal1),
						RowTotal2 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.RowTotal2),
						RowTotal3 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.RowTotal3),
						RowSam1 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.RowSam1),
						RowSam2 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.RowSam2),
						RowSam3 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.RowSam3),
						RowS1 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.RowS1),
						RowS2 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.RowS2),
						RowS3 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.RowS3),
						Row11 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row11),
						Row12 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row12),
						Row13 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row13),
						Row21 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row21),
						Row22 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row22),
						Row23 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row23),
						Row31 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row31),
						Row32 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row32),
						Row33 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row33),
						Row41 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row41),
						Row42 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row42),
						Row43 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row43),
						Row51 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row51),
						Row52 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row52),
						Row53 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row53),
						Row61 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row61),
						Row62 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row62),
						Row63 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row63),
						Row71 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row71),
						Row72 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row72),
						Row73 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row73),
						Row81 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row81),
						Row82 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row82),
						Row83 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row83),
						Row91 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row91),
						Row92 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row92),
						Row93 = resultDetails.Where(x => x.InspectorateCode == group.Key).Sum(x => x.Row93),
					};

					//Нумерация строк внутри инспекции
					int i = 0;
					// Numbering runs over a list taken before totalRow is appended, so detail rows
					// get 1..n and the total keeps 0; the numbers are written into the same
					// objects held in resultDetails. Example: an inspectorate with three detail
					// rows ends up as total 0, then rows 1, 2 and 3.
					foreach (var item in resultDetails.Where(x => x.InspectorateCode == group.Key).ToList())
					{
						item.TempNumber = ++i;
					}
					// Appending only after numbering is what keeps the total row out of the 1..n
					// sequence.
					resultDetails.Add(totalRow);
				}
				// The SQL sorted by code only, so this re-sort by code and then TempNumber is what
				// places each inspectorate's total directly above its numbered rows.
				return resultDetails.OrderBy(x => x.InspectorateCode).ThenBy(x => x.TempNumber).ToList();
			}
			// The summary branch casts TempNumber to int 0 in SQL, so the column exists and the
			// rows fill the same view type as the detailed branch.
			return _unitOfWork.ExecuteQuery<ReportKCH1ConsolidatedView>(
				"SELECT CAST(0 AS int) AS TempNumber,* " +
				"FROM dbo.fnReportKCH1Consolidated (NULL, {0}, {1}, {2}, {3}) ORDER BY InspectorateCode",
				beginDate, endDate, isApk, isFL).ToList();
		}

		/// <summary>
		/// Var3 details. The protected builder first produces the finished SQL text, then
		/// ExecuteQueryWithoutBuildQuery runs that string, taking no template and no separate
		/// arguments. The dates are passed as given, without the StartOfDay/EndOfDay step the other
		/// methods apply. No ToList is called here.
		/// </summary>
		public IEnumerable<ReportKCH1ConsolidatedView> GetReportKCH1ConsolidatedVar3Details(DateTime? beginDate, DateTime? endDate, bool isApk, bool isFL)
		{
			return _unitOfWork.ExecuteQueryWithoutBuildQuery<ReportKCH1ConsolidatedView>(GetQueryStringReportKCH1ConsolidatedVar3Details(beginDate, endDate, isApk, isFL));
		}

		/// <summary>
		/// Same two-step path as the Var3 details method, but for the summary function; no totals
		/// or numbering are added in memory for Var3.
		/// </summary>
		public IEnumerable<ReportKCH1ConsolidatedView> GetReportKCH1ConsolidatedVar3(DateTime? beginDate, DateTime? endDate, bool isApk, bool isFL)
		{
			return _unitOfWork.ExecuteQueryWithoutBuildQuery<ReportKCH1ConsolidatedView>(GetQueryStringReportKCH1ConsolidatedVar3(beginDate, endDate, isApk, isFL));
		}


		/// <summary>
		/// Builds the Var3 detail query text without running it. Because it is protected, a derived
		/// class can reuse the same SQL.
		/// </summary>
		protected string GetQueryStringReportKCH1ConsolidatedVar3Details(DateTime? beginDate, DateTime? endDate, bool isApk, bool isFL)
		{
			return _unitOfWork.BuildQueryString(
				"SELECT * " +
				"FROM dbo.fnReportKCH1ConsolidatedVar3Details (NULL, {0}, {1}, {2}, {3}) ORDER BY InspectorateCode",
				beginDate, endDate, isApk, isFL);
		}

		/// <summary>
		/// Builds the Var3 summary query text; TempNumber is cast to int 0 again so the rows fit
		/// ReportKCH1ConsolidatedView.
		/// </summary>
		protected string GetQueryStringReportKCH1ConsolidatedVar3(DateTime? beginDate, DateTime? endDate, bool isApk, bool isFL)
		{
			return _unitOfWork.BuildQueryString(
				"SELECT CAST(0 AS int) AS TempNumber, * " +
				"FROM dbo.fnReportKCH1ConsolidatedVar3 (NULL, {0}, {1}, {2}, {3}) ORDER BY InspectorateCode",
				beginDate, endDate, isApk, isFL);
		}

		/// <summary>
		/// Checkup plan as of a date, built from two reads of fnReportCarByOwner, both limited to
		/// IsNot1KCH=0. The owner group 'ЮЛ' and any group containing 'КФХ' are listed row by row.
		/// Groups containing 'ФЛ' and the group 'ИП' are folded into one row per address,
		/// inspectorate and group. The two parts are concatenated without any sorting across them.
		/// </summary>
		public List<CarReportView> ReportPlanCheckup(long? inspectorate_Id, DateTime? reportDate)
		{
			reportDate = DateHelper.EndOfDay(reportDate);
			var listResult = new List<CarReportView>();
			var listUl = _unitOfWork.ExecuteQuery<CarReportView>(
				"SELECT * " +
				"FROM dbo.fnReportCarByOwner ({0}, {1}) WHERE (PersonGroupName = 'ЮЛ' OR PersonGroupName LIKE '%КФХ%') AND IsNot1KCH=0 ORDER BY InspectorateCode, Name",
				inspectorate_Id, reportDate).ToList();
			// The row-by-row part goes in first, so it comes before all folded rows in the result.
			listResult.AddRange(listUl);
			// In the folded rows, Name holds the owner count as text and the vehicle counts are
			// summed. NextCheckupDate is the average of the dates taken as day numbers, cast back
			// to DateTime. Example: day numbers 10 and 13 average to 11, because AVG over int
			// drops the fraction.
			var listFl = _unitOfWork.ExecuteQuery<CarReportView>(
			"SELECT InspectorateCode,AddressObjectName, PersonGroupName, CAST(Count(Name) AS varchar) AS Name, " +
			" CAST(AVG(CAST(NextCheckupDate AS int)) AS DateTime)  AS NextCheckupDate," +
			"SUM(TotalCount) AS TotalCount, " +
			" SUM(TrailerCount) AS TrailerCount, SUM(CarCount) AS CarCount, " +
			" SUM(TractorCount) AS TractorCount, SUM(RoadBuildingCount) AS RoadBuildingCount, SUM(OtherCount) AS OtherCount, " +
			" SUM(AgriculturalCount) AS AgriculturalCount " +
			" FROM [dbo].[fnReportCarByOwner] (   " +
			"{0}  " +
			",{1}) " +
			" WHERE (PersonGroupName like '%ФЛ%' OR PersonGroupName = 'ИП') " +
			" AND IsNot1KCH=0 " +
			" GROUP BY AddressObjectName,InspectorateCode,PersonGroupName",
			inspectorate_Id, reportDate).ToList();
			// Folded rows come last, already grouped in SQL and with no ORDER BY, so they are in
			// whatever order the GROUP BY yields.
			listResult.AddRange(listFl);
			return listResult;
		}

		/// <summary>
		/// Данные для плана-графика проведения проверок для Москвы (формат как для плана графика, но без группировок)
		/// </summary>
		public List<CarReportView> ReportPlanCheckupMoscow(long? inspectorate_Id, DateTime? reportDate)
		{
			// Runs the text built by ReportPlanCheckupMoscowQuery; the call passes no separate
			// arguments because the values are already in that text.
			try
			{
				return _unitOfWork.ExecuteQuery<CarReportView>(ReportPlanCheckupMoscowQuery(inspectorate_Id, reportDate)).ToList();
			}
			catch (Exception ex)
			{
				// Any failure is rethrown as a plain Exception whose message names this method;
				// the original exception is kept as InnerException.
				throw new Exception("Ошибка в методе ReportPlanCheckupMoscow: ", ex);
			}
		}

		/// <summary>
		/// Builds the Moscow checkup plan query without running it. It reads fnReportCarByOwner77,
		/// keeps IsNot1KCH=0 rows and orders them by inspectorate code, then name. It is public, so
		/// callers can get the same text and run it themselves.
		/// </summary>
		public string ReportPlanCheckupMoscowQuery(long? inspectorate_Id, DateTime? reportDate)
		{
			//Дата, по состоянию на которую вывести имеющиеся ТС и даты очередного ТО
			reportDate = DateHelper.EndOfDay(reportDate);
			return _unitOfWork.BuildQueryString(
				"SELECT * " +
				"FROM dbo.fnReportCarByOwner77 ({0}, {1}) WHERE IsNot1KCH=0 ORDER BY InspectorateCode, Name",
				inspectorate_Id, reportDate);
		}

		//Данные для ревоклиста СПрРегПерТСГруппыСобственников(СПРУЧ1Общий сводный) или в аналоге воссоздание отчета на основе СПРУЧ1ПоИнспекциям (ДЛЯ СВОДНЫХ)
		public List<CarReportView> ReportCarByGroupOwner(long? inspectorate_Id, DateTime? reportDate)
		{
			// The end-of-day bound is set before the branch, so both paths use the same snapshot
			// date.
			reportDate = DateHelper.EndOfDay(reportDate);
			// With an id, the function's rows are returned as they come. With null, the same
			// function is called with null, and its rows are summed per OwnerType into a single
			// 'Все инспекции' block whose id and code are NULL. Any column added to the function
			// must therefore also get a SUM here to appear in the all-inspectorates result.
			if (inspectorate_Id != null)
			{
				//На заданную дату (на выбранной инспекции)
				return _unitOfWork.ExecuteQuery<CarReportView>(
				"SELECT * " +
				"FROM dbo.fnReportCarByGroupOwner ({0}, {1}) ORDER BY InspectorateCode",
				inspectorate_Id, reportDate).ToList();
			}
			//На заданную дату (на всех инспекциях)
			return _unitOfWork.ExecuteQuery<CarReportView>(
				"SELECT NULL AS Inspectorate_Id, NULL AS InspectorateCode, 'Все инспекции' AS InspectorateName, " +
				"f.OwnerType, " +
				"SUM(TractorTractorWheeledCount) AS TractorTractorWheeledCount, " +
				"SUM(TractorTractorCaterpillarCount) AS TractorTractorCaterpillarCount, " +
				"SUM(TractorMiniTractorCount) AS TractorMiniTractorCount, " +
				"SUM(RoadBuildingRoadBuildingCount) AS RoadBuildingRoadBuildingCount, " +
				"SUM(RoadBuildingIndustrialCount) AS RoadBuildingIndustrialCount, " +
				"SUM(AgriculturalGrainCombineCount) AS AgriculturalGrainCombineCount, " +
				"SUM(AgriculturalFoodCombineCount) AS AgriculturalFoodCombineCount, " +
				"SUM(AgriculturalOtherCombineCount) AS AgriculturalOtherCombineCount, " +
				"SUM(AgriculturalMowCount) AS AgriculturalMowCount, " +
				"SUM(OtherAutoloaderCount) AS OtherAutoloaderCount, " +
				"SUM(OtherKvadroCount) AS OtherKvadroCount, " +
				"SUM(OtherMotoCount) AS OtherMotoCount, " +
				"SUM(OtherSnowmobileCount) AS OtherSnowmobileCount, " +
				"SUM(OtherSelfmadeCount) AS OtherSelfmadeCount, " +
				"SUM(OtherOtherCount) AS OtherOtherCount, " +
				"SUM(TrailerCount) AS TrailerCount, " +
				"SUM(TractorCount) AS TractorCount, " +
				"SUM(RoadBuildingCount) AS RoadBuildingCount, " +
				"SUM(AgriculturalCount) AS AgriculturalCount, " +
				"SUM(OtherCount) AS OtherCount," +
				"SUM(CarCount) AS CarCount, " +
				"SUM(TotalCount) AS TotalCount, " +
				"SUM(PersonCount) AS PersonCount " +
				"FROM dbo.fnReportCarByGroupOwner({0}, {1}) f GROUP BY OwnerType",
				inspectorate_Id, reportDate).ToList();
		}

		/// <summary>
		/// Vehicles per inspectorate and owner group as of a date, mapped onto
		/// CarInspectorateApkReportView. The detailed variant below reads a different function into
		/// CarReportView.
		/// </summary>
		public List<CarInspectorateApkReportView> ReportCarByInspectorateAndGroupOwner(long? inspectorate_Id, DateTime? reportDate)
		{
			reportDate = DateHelper.EndOfDay(reportDate);
			return _unitOfWork.ExecuteQuery<CarInspectorateApkReportView>(
				"SELECT * " +
				"FROM dbo.fnReportCarByInspectorateAndGroupOwner ({0}, {1}) ORDER BY InspectorateCode",
				inspectorate_Id, reportDate).ToList();
		}

		/// <summary>
		/// Detailed variant of the report above: same arguments and end-of-day bound, ordered by
		/// inspectorate code.
		/// </summary>
		public List<CarReportView> ReportCarByInspectorateAndGroupOwnerDetailed(long? inspectorate_Id, DateTime? reportDate)
		{
			reportDate = DateHelper.EndOfDay(reportDate);
			return _unitOfWork.ExecuteQuery<CarReportView>(
				"SELECT * " +
				"FROM dbo.fnReportCarByInspectorateAndGroupOwnerDetailed ({0}, {1}) ORDER BY InspectorateCode",
				inspectorate_Id, reportDate).ToList();
		}

		/// <summary>
		/// Vehicles by address as of a date, ordered by inspectorate, then AddressObjectLevel, then
		/// address name, so addresses of one level stay together within an inspectorate.
		/// </summary>
		public List<CarReportView> ReportCarByAddress(long? inspectorate_Id, DateTime? reportDate)
		{
			reportDate = DateHelper.EndOfDay(reportDate);
			return _unitOfWork.ExecuteQuery<CarReportView>(
				"SELECT * " +
				"FROM dbo.fnReportCarByAddress ({0}, {1}) ORDER BY InspectorateCode, AddressObjectLevel, AddressObjectName",
				inspectorate_Id, reportDate).ToList();
		}

		/// <summary>
		/// Vehicles per inspectorate as of a date, using the same snapshot pattern and ordered by
		/// inspectorate code.
		/// </summary>
		public List<CarReportView> ReportCarByInspectorate(long? inspectorate_Id, DateTime? reportDate)
		{
			reportDate = DateHelper.EndOfDay(reportDate);
			return _unitOfWork.ExecuteQuery<CarReportView>(
				"SELECT * " +
				"FROM dbo.fnReportCarByInspectorate ({0}, {1}) ORDER BY InspectorateCode",
				inspectorate_Id, reportDate).ToList();
		}

		/// <summary>
		/// Registrations over a period. Nullable dates are accepted, and no ORDER BY is applied, so
		/// rows keep the order the function yields.
		/// </summary>
		public List<CarOperationDiagramView> ReportCarRegistration(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CarOperationDiagramView>(
				"SELECT * " +
				"FROM dbo.fnReportCarRegistration ({0}, {1}, {2})",
				inspectorate_Id, beginDate, endDate).ToList();
		}

		/// <summary>
		/// Monthly registration series for a chart, ordered by CurrentMonth. Unlike the list
		/// reports, it takes non-nullable dates and rejects long periods.
		/// </summary>
		public List<CarOperationDiagramView> ReportCarRegistrationDiagram(long? inspectorate_Id, DateTime beginDate, DateTime endDate)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			// Only the year parts are compared. A period from year Y to Y+5 passes even if it
			// covers almost six years, while Y to Y+6 throws ApplicationException even when the
			// span is only a few days across a year boundary.
			if (endDate.Year - beginDate.Year > 5) throw new ApplicationException("Период построения диаграммы не должен превышать 5 лет.");
			return _unitOfWork.ExecuteQuery<CarOperationDiagramView>(
				"SELECT * " +
				"FROM dbo.fnReportCarRegistrationDiagram ({0}, {1}, {2}) ORDER BY CurrentMonth",
				inspectorate_Id, beginDate, endDate).ToList();
		}

		/// <summary>
		/// Registrations per inspectorate over a period, ordered by inspectorate code, with no
		/// period limit.
		/// </summary>
		public List<CarOperationDiagramView> ReportCarRegistrationByInspectorate(long? inspectorate_Id, DateTime beginDate, DateTime endDate)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CarOperationDiagramView>(
				"SELECT * " +
				"FROM dbo.fnReportCarRegistrationByInspectorate ({0}, {1}, {2}) ORDER BY InspectorateCode",
				inspectorate_Id, beginDate, endDate).ToList();
		}

		/// <summary>
		/// Registrations per month. CurrentMonth is split into Month and Year so the rows fit
		/// CarOperationDiagramMonthView, which the yearly and deregistration series share.
		/// </summary>
		public List<CarOperationDiagramMonthView> ReportCarRegistrationByMonth(long? inspectorate_Id, DateTime beginDate, DateTime endDate)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CarOperationDiagramMonthView>(
				"SELECT MONTH(CurrentMonth) as Month, YEAR(CurrentMonth) as Year, TotalCount FROM dbo.fnReportCarRegistrationByMonth ({0}, {1}, {2})",
				inspectorate_Id, beginDate, endDate).ToList();
		}

		/// <summary>
		/// Yearly shape of the same series. Month is also taken from the CurrentYear date, so it
		/// carries whatever month that date holds.
		/// </summary>
		public List<CarOperationDiagramMonthView> ReportCarRegistrationByYear(long? inspectorate_Id, DateTime beginDate, DateTime endDate)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CarOperationDiagramMonthView>(
				"SELECT MONTH(CurrentYear) as Month, YEAR(CurrentYear) as Year, TotalCount FROM dbo.fnReportCarRegistrationByYear ({0}, {1}, {2})",
				inspectorate_Id, beginDate, endDate).ToList();
		}

		/// <summary>
		/// Получаем статистику регистрации по всем маркам и моделям за выбранный период по годам
		/// Функция fnGetCarByYear
		/// </summary>
		public List<CarOperationDiagramMonthView> ReportCarByYear(DateTime beginDate, DateTime endDate, long? inspectorate_Id)
		{
			// Arguments follow fnGetCarByYear's order, dates first and inspectorate last, which
			// differs from the registration methods above. CarsCount is renamed to TotalCount to
			// fit the shared month view.
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CarOperationDiagramMonthView>(
					@"SELECT MONTH(CurrentYear) as Month, Year(CurrentYear) as Year, CarsCount as TotalCount
                        FROM dbo.fnGetCarByYear({0},{1},{2})",
					beginDate, endDate, inspectorate_Id).ToList();
		}

		/// <summary>
		/// Получаем статистику регистрации по всем маркам и моделям за выбранный период по месяцам
		/// Функция fnGetCarByMonth
		/// </summary>
		public List<CarOperationDiagramMonthView> ReportCarByMonth(DateTime beginDate, DateTime endDate, long? inspectorate_Id)
		{
			// Monthly counterpart of ReportCarByYear, with the same argument order and TotalCount
			// alias.
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CarOperationDiagramMonthView>(
					@"SELECT MONTH(CurrentMonth) as Month, Year(CurrentMonth) as Year, CarsCount as TotalCount
                        FROM dbo.fnGetCarByMonth({0},{1},{2})",
					beginDate, endDate, inspectorate_Id).ToList();
		}

		//#72826
		public List<CarOperationDiagramView> ReportCarDeregistration(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate)
		{
			// Deregistrations over a period. The deregistration methods mirror the registration
			// ones and use the same date handling, but all except the diagram accept nullable
			// dates.
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CarOperationDiagramView>(
				"SELECT * " +
				"FROM dbo.fnReportCarDeregistration ({0}, {1}, {2})",
				inspectorate_Id, beginDate, endDate).ToList();
		}
		//#72826
		public List<CarOperationDiagramView> ReportCarDeregistrationByInspectorate(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate)
		{
			// Deregistrations per inspectorate. Unlike its registration counterpart, this query
			// requests no ordering.
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CarOperationDiagramView>(
				"SELECT * " +
				"FROM dbo.fnReportCarDeregistrationByInspectorate ({0}, {1}, {2})",
				inspectorate_Id, beginDate, endDate).ToList();
		}
		//#72826
		public List<CarOperationDiagramMonthView> ReportCarDeregistrationByMonth(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate)
		{
			// Monthly deregistration series, with CurrentMonth split into Month and Year like the
			// registration series.
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CarOperationDiagramMonthView>(
				"SELECT MONTH(CurrentMonth) as Month, YEAR(CurrentMonth) as Year, TotalCount FROM dbo.fnReportCarDeregistrationByMonth ({0}, {1}, {2})",
				inspectorate_Id, beginDate, endDate).ToList();
		}
		//#72826
		public List<CarOperationDiagramMonthView> ReportCarDeregistrationByYear(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate)
		{
			// Yearly deregistration series with the same column shape, Month taken from the
			// CurrentYear date.
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CarOperationDiagramMonthView>(
				"SELECT MONTH(CurrentYear) as Month, YEAR(CurrentYear) as Year, TotalCount FROM dbo.fnReportCarDeregistrationByYear ({0}, {1}, {2})",
				inspectorate_Id, beginDate, endDate).ToList();
		}
		//#72826
		public List<CarOperationDiagramView> ReportCarDeregistrationDiagram(long? inspectorate_Id, DateTime beginDate, DateTime endDate)
		{
			// Deregistration chart data, ordered by CurrentMonth.
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			// Same check as the registration diagram: only endDate.Year minus beginDate.Year is
			// tested, so the limit counts calendar years, not elapsed time.
			if (endDate.Year - beginDate.Year > 5) throw new ApplicationException("Период построения диаграммы не должен превышать 5 лет.");
			return _unitOfWork.ExecuteQuery<CarOperationDiagramView>(
				"SELECT * " +
				"FROM dbo.fnReportCarDeregistrationDiagram ({0}, {1}, {2}) ORDER BY CurrentMonth",
				inspectorate_Id, beginDate, endDate).ToList();
		}

		/// <summary>
		/// Monthly checkup chart data, ordered by CurrentMonth; unlike the registration diagrams,
		/// it has no period limit.
		/// </summary>
		public List<CheckupDiagramView> ReportCheckupDiagram(long? inspectorate_Id, DateTime beginDate, DateTime endDate)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CheckupDiagramView>(
				"SELECT * " +
				"FROM dbo.fnReportCheckupDiagram ({0}, {1}, {2}) ORDER BY CurrentMonth",
				inspectorate_Id, beginDate, endDate).ToList();
		}

		//Получить список данных за указанный период по количеству проверок в разрезе инспекций
		public List<CheckupByInspectorateView> ReportCarCheckupByInspectorate(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate)
		{
			// Checkup counts per inspectorate over a period; no ordering is requested.
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CheckupByInspectorateView>(
				"SELECT * " +
				"FROM dbo.fnReportCheckupByInspectorate ({0}, {1}, {2})",
				inspectorate_Id, beginDate, endDate).ToList();
		}

		//Выборка количества проверок в разрезе инспекций и месяцев по вхождениям в период
		/// <summary>
		///  Это процедура fnReportCheckupByMonth
		/// </summary>
		public List<CheckupByMonthView> ReportCarCheckupByMonth(DateTime? beginDate, DateTime? endDate, long? inspectorate_Id)
		{
			// Function arguments run dates first and inspectorate last, matching this method's own
			// parameter order. CurrentMonth is split into Month and Year, and CheckupCar and
			// CheckupForOtherInsp pass through unchanged.
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CheckupByMonthView>(
				"SELECT Month(CurrentMonth) As Month, Year(CurrentMonth) as Year, CheckupCar, CheckupForOtherInsp " +
				"FROM dbo.fnReportCheckupByMonth ( {0}, {1}, {2})",
				beginDate, endDate, inspectorate_Id).ToList();
		}

		//Выборка количества проверок в разрезе инспекций и годов по вхождениям в период
		/// <summary>
		///  Это процедура fnReportCheckupByYear
		/// </summary>
		public List<CheckupByMonthView> ReportCarCheckupByYear(DateTime? beginDate, DateTime? endDate, long? inspectorate_Id)
		{
			// Yearly counterpart using fnReportCheckupByYear; its rows use the same
			// CheckupByMonthView type as the monthly one.
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<CheckupByMonthView>(
				"SELECT Month(CurrentYear) As Month, Year(CurrentYear) as Year, CheckupCar, CheckupForOtherInsp " +
				"FROM dbo.fnReportCheckupByYear ( {0}, {1}, {2})",
				beginDate, endDate, inspectorate_Id).ToList();
		}

		/// <summary>
		/// Builds the fixed KCH1 table as 14 rows, each from one ReportKCH1Sub call. Each pair of
		/// rows asks for one column index from 1 to 7, first with isApk false and then true. The
		/// pairs get row numbers 3 and 4 for index 1, then 7 and 8 for index 2, and so on up to 17
		/// and 18 for index 7.
		/// </summary>
		public List<ReportKCH1View> ReportKCH1(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate)
		{

			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			// The list initializer makes the 14 database calls one after another, and any call
			// that fails to return exactly one row aborts the whole table.
			return new List<ReportKCH1View>
            {
                new ReportKCH1View(3, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 1, false)),
                new ReportKCH1View(4, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 1, true)),
                new ReportKCH1View(7, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 2, false)),
                new ReportKCH1View(8, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 2, true)),
                new ReportKCH1View(9, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 3, false)),
                new ReportKCH1View(10, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 3, true)),
                new ReportKCH1View(11, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 4, false)),
                new ReportKCH1View(12, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 4, true)),
                new ReportKCH1View(13, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 5, false)),
                new ReportKCH1View(14, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 5, true)),
                new ReportKCH1View(15, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 6, false)),
                new ReportKCH1View(16, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 6, true)),
                new ReportKCH1View(17, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 7, false)),
                new ReportKCH1View(18, ReportKCH1Sub(inspectorate_Id, beginDate, endDate, 7, true))
            };
		}

		/// <summary>
		/// Same 14-row layout and numbering as ReportKCH1, but each row comes from ReportKCH1NewSub
		/// and so from fnReportKCH1NewSub.
		/// </summary>
		public List<ReportKCH1View> ReportKCH1New(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate)
		{

			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return new List<ReportKCH1View>
            {
                new ReportKCH1View(3, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 1, false)),
                new ReportKCH1View(4, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 1, true)),
                new ReportKCH1View(7, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 2, false)),
                new ReportKCH1View(8, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 2, true)),
                new ReportKCH1View(9, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 3, false)),
                new ReportKCH1View(10, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 3, true)),
                new ReportKCH1View(11, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 4, false)),
                new ReportKCH1View(12, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 4, true)),
                new ReportKCH1View(13, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 5, false)),
                new ReportKCH1View(14, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 5, true)),
                new ReportKCH1View(15, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 6, false)),
                new ReportKCH1View(16, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 6, true)),
                new ReportKCH1View(17, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 7, false)),
                new ReportKCH1View(18, ReportKCH1NewSub(inspectorate_Id, beginDate, endDate, 7, true))
            };
		}
        /// <summary>
        /// Detailed KCH1 table of 24 rows in eight blocks of three. Each block asks for one column
        /// index with (isApk true, isFL false), then (false, true), then (false, false). The blocks
        /// get consecutive row numbers: 4 to 6 for index 1, 12 to 14 for index 2, then blocks
        /// starting at 16, 20, 24, 28, 32 and 36. Index 8 sits in the block at 24, between indexes
        /// 4 and 5, so row numbers do not follow index order.
        /// </summary>
        public List<ReportKCH1View> ReportKCH1NewDetailed(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate)
        {
            
                beginDate = DateHelper.StartOfDay(beginDate);
                endDate = DateHelper.EndOfDay(endDate);
                return new List<ReportKCH1View>
            {
                new ReportKCH1View(4, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 1, true, false)),
                new ReportKCH1View(5, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 1, false, true)),
                new ReportKCH1View(6, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 1, false, false)),
                new ReportKCH1View(12, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 2, true, false)),
                new ReportKCH1View(13, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 2, false, true)),
                new ReportKCH1View(14, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 2, false, false)),
                new ReportKCH1View(16, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 3, true, false)),
                new ReportKCH1View(17, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 3, false, true)),
                new ReportKCH1View(18, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 3, false, false)),
                new ReportKCH1View(20, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 4, true, false)),
                new ReportKCH1View(21, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 4, false, true)),
                new ReportKCH1View(22, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 4, false, false)),
                new ReportKCH1View(24, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 8, true, false)),
                new ReportKCH1View(25, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 8, false, true)),
                new ReportKCH1View(26, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 8, false, false)),
                new ReportKCH1View(28, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 5, true, false)),
                new ReportKCH1View(29, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 5, false, true)),
                new ReportKCH1View(30, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 5, false, false)),
                new ReportKCH1View(32, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 6, true, false)),
                new ReportKCH1View(33, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 6, false, true)),
                new ReportKCH1View(34, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 6, false, false)),
                new ReportKCH1View(36, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 7, true, false)),
                new ReportKCH1View(37, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 7, false, true)),
                new ReportKCH1View(38, ReportKCH1NewDetailedSub(inspectorate_Id, beginDate, endDate, 7, false, false))                
            };
        }
        /// <summary>
        /// Reads one row of the KCH1 table. The dates go through StartOfDay/EndOfDay again here, so
        /// direct callers get the same treatment. Single throws unless fnReportKCH1Sub returns
        /// exactly one row.
        /// </summary>
        public ReportKCH1View ReportKCH1Sub(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, int column, bool isApk)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return
					_unitOfWork.ExecuteQuery<ReportKCH1View>(
							"SELECT * " +
							"FROM dbo.fnReportKCH1Sub ({0}, {1}, {2}, {3}, {4})",
							inspectorate_Id, beginDate, endDate, column, isApk).Single();
		}


		/// <summary>
		/// Single-row read of fnReportKCH1NewSub, with the same arguments and the same
		/// exactly-one-row rule as ReportKCH1Sub.
		/// </summary>
		public ReportKCH1View ReportKCH1NewSub(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, int column, bool isApk)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return
					_unitOfWork.ExecuteQuery<ReportKCH1View>(
							"SELECT * " +
							"FROM dbo.fnReportKCH1NewSub ({0}, {1}, {2}, {3}, {4})",
							inspectorate_Id, beginDate, endDate, column, isApk).Single();
		}

		/// <summary>
		/// Selects only PersonCount from fnReportKCH1NewSub, so that is the only value of the
		/// returned ReportKCH1View that comes from the query; Single still requires exactly one
		/// row.
		/// </summary>
		public ReportKCH1View ReportKCH1NewSubPerson(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, int column, bool isApk)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return
					_unitOfWork.ExecuteQuery<ReportKCH1View>(
							"SELECT PersonCount " +
							"FROM dbo.fnReportKCH1NewSub ({0}, {1}, {2}, {3}, {4})",
							inspectorate_Id, beginDate, endDate, column, isApk).Single();
		}

        /// <summary>
        /// Single-row read of fnReportKCH1NewDetailedSub; isFL is the sixth function argument,
        /// after isApk.
        /// </summary>
        public ReportKCH1View ReportKCH1NewDetailedSub(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, int column, bool isApk, bool isFL)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);
            return
                    _unitOfWork.ExecuteQuery<ReportKCH1View>(
                            "SELECT * " +
                            "FROM dbo.fnReportKCH1NewDetailedSub ({0}, {1}, {2}, {3}, {4}, {5})",
                            inspectorate_Id, beginDate, endDate, column, isApk, isFL).Single();
        }
        /// <summary>
        /// PersonCount-only variant of ReportKCH1NewDetailedSub, with the same six arguments and
        /// the same exactly-one-row rule.
        /// </summary>
        public ReportKCH1View ReportKCH1NewDetailedSubPerson(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, int column, bool isApk, bool isFL)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);
            return
                    _unitOfWork.ExecuteQuery<ReportKCH1View>(
                            "SELECT PersonCount " +
                            "FROM dbo.fnReportKCH1NewDetailedSub ({0}, {1}, {2}, {3}, {4}, {5})",
                            inspectorate_Id, beginDate, endDate, column, isApk, isFL).Single();
        }

		/// <summary>
		/// Returns every row fnReportKCH1ByInspectorate gives for one column index and APK flag, as
		/// a list rather than a single row, without ordering.
		/// </summary>
		public List<ReportKCH1View> ReportKCH1ByInspectorate(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, int column, bool isApk)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return
					_unitOfWork.ExecuteQuery<ReportKCH1View>(
							"SELECT * " +
							"FROM dbo.fnReportKCH1ByInspectorate ({0}, {1}, {2}, {3}, {4})",
							inspectorate_Id, beginDate, endDate, column, isApk).ToList();
		}
		/// <summary>
		/// fnReportKCH1ByMonth Взять данные для отчета по количеству проведенных технических осмотров транспортных средств за период помесячно
		/// </summary>
		public List<ReportKCH1MonthView> ReportKCH1ByMonth(DateTime? beginDate, DateTime? endDate, int column, bool isApk, long? inspectorate_Id)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			// The template puts {4}, the inspectorate id passed last, as the function's first
			// argument, followed by the dates, column and isApk. Reordering the argument list
			// would shift values into the wrong function parameters. Row1 to Row7 and the
			// Month/Year split fill ReportKCH1MonthView.
			return
					_unitOfWork.ExecuteQuery<ReportKCH1MonthView>(
							@"SELECT Month(CurrentMonth) as Month, Year(CurrentMonth) as Year, Row1, Row2, Row3, Row4, Row5, Row6, Row7
            from dbo.fnReportKCH1ByMonth({4},{0},{1},{2},{3})",
							beginDate, endDate, column, isApk, inspectorate_Id).ToList();
		}
		/// <summary>
		/// fnReportKCH1ByYear Взять данные для отчета по количеству проведенных технических осмотров транспортных средств за период по годам
		/// </summary>
		public List<ReportKCH1MonthView> ReportKCH1ByYear(DateTime? beginDate, DateTime? endDate, int column, bool isApk, long? inspectorate_Id)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			// Yearly version with the same placeholder order, {4} first, and the same Row1 to Row7
			// columns.
			return
					_unitOfWork.ExecuteQuery<ReportKCH1MonthView>(
							@"SELECT Month(CurrentYear) as Month, Year(CurrentYear) as Year, Row1, Row2, Row3, Row4, Row5, Row6, Row7
            from dbo.fnReportKCH1ByYear({4},{0},{1},{2},{3})",
							beginDate, endDate, column, isApk, inspectorate_Id).ToList();
		}

		/// <summary>
		/// Supervision register of vehicles over a period. The rows pass through PLINQ before
		/// ToList. Without AsOrdered, PLINQ does not promise to keep source order, and the SQL has
		/// no ORDER BY, so callers should not rely on row order.
		/// </summary>
		public List<SupervisionCarRegisterView> ReportSupervisionCar(DateTime? startDate, DateTime? endDate)
		{
			startDate = DateHelper.StartOfDay(startDate);
			endDate = DateHelper.EndOfDay(endDate);
			return
				_unitOfWork.ExecuteQuery<SupervisionCarRegisterView>(
					"Select * from dbo.fnReportCarSupervision({0},{1})", startDate, endDate).AsParallel().ToList();
		}

		/// <summary>
		/// Person part of the supervision register. It reads the same function but keeps only owner
		/// columns under DISTINCT, so several vehicles of one owner collapse into one row when
		/// every listed column matches; any differing value, such as LastDateEditPerson, keeps
		/// separate rows. Vehicle fields of SupervisionCarRegisterView are not read.
		/// </summary>
		public List<SupervisionCarRegisterView> ReportSupervisionPerson(DateTime? startDate, DateTime? endDate)
		{
			startDate = DateHelper.StartOfDay(startDate);
			endDate = DateHelper.EndOfDay(endDate);
			return
				_unitOfWork.ExecuteQuery<SupervisionCarRegisterView>(@"SELECT DISTINCT Name,	Surname,Firstname, Middlename, Sex, BirthDate, BirthPlace, Snils, Citizenship,
                    INN, ogrn, RegistrationDate, RegistrationPlace, addresperson, FactualAdres, Kpp, Email, PhoneNumber,PersonGroupName, LastDateEditPerson 
                    from dbo.fnReportCarSupervision({0},{1})", startDate, endDate).AsParallel().ToList();
		}

		/// <summary>
		/// Transport tax data over a period, ordered by owner name and then TaxSum, so each owner's
		/// entries run from the smallest sum upward.
		/// </summary>
		public List<ReportTransportTaxView> ReportTransportTax(long? inspectorate_Id, DateTime beginDate, DateTime endDate)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);
			return _unitOfWork.ExecuteQuery<ReportTransportTaxView>(
				"SELECT * " +
				"FROM dbo.fnReportTransportTax ({0}, {1}, {2}) ORDER BY OwnerName, TaxSum",
				inspectorate_Id, beginDate, endDate).ToList();
		}

	}
}

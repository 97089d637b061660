/*
 * Checks the web DAOs for a car's departures and arrivals and the view that pairs each departure
 * with its arrival. The constructor stores a car and one departure whose inspector belongs to the
 * current inspectorate; each test adds arrivals or more departures and reads through a new
 * UnitOfWork(false).
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class CarMovementTests : DatabaseTest
    {
        private readonly Car car;
        private readonly CarDeparture departure;

        public CarMovementTests()
        {
            car = Store(new Car());
            departure = Store(new CarDeparture { Car = car, Inspector = Store(new Inspector { Inspectorate = Current.Inspectorate }) });
        }

        [Fact]
        public void CarArrival_is_stored_and_read_with_its_departure()
        {
            // Created through the DAO on Uow and saved there, then read through another unit of
            // work, where its departure must still be set.
            var dao = new CarArrivalWebDAO(Uow);
            var arrival = dao.Create();
            arrival.CarDeparture = departure;
            Uow.SaveChanges();

            Assert.Equal(departure.Id, new CarArrivalWebDAO(new UnitOfWork(false)).GetById(arrival.Id).CarDeparture.Id);
        }

        [Fact]
        public void CarDeparture_is_loaded_with_its_inspector_and_arrival()
        {
            var arrival = Store(new CarArrival { CarDeparture = departure });
            var dao = new CarDepartureWebDAO(new UnitOfWork(false));

            var loaded = dao.GetById(departure.Id);

            Assert.Equal(Current.Inspectorate_Id, loaded.Inspector.Inspectorate_Id);
            Assert.Equal(arrival.Id, loaded.CarArrival.Id);
            // An unknown id gives ApplicationException whose message begins with the fixed text
            // and a newline; what follows is not checked.
            var error = Assert.Throws<ApplicationException>(() => dao.GetById(-1));
            Assert.StartsWith("Ошибка при получении записи об убытии ТС." + Environment.NewLine, error.Message);
        }

        [Fact]
        public void CarDepartureArrivalView_lists_the_departures_of_a_car_with_their_arrivals()
        {
            var arrival = Store(new CarArrival { CarDeparture = departure });
            var second = Store(new CarDeparture { Car = car });
            Store(new CarDeparture { Car = Store(new Car()) });
            var dao = new CarDepartureArrivalViewWebDAO(new UnitOfWork(false));

            var rows = dao.GetAll(new CarArrivalQueryParam { Car_Id = car.Id }).OrderBy(x => x.Id).ToList();

            Assert.Equal(new[] { departure.Id, second.Id }, rows.Select(x => x.Id));
            // second has no arrival, so it is listed with a null CarArrival_Id; the other car's
            // departure is not listed.
            Assert.Equal(new long?[] { arrival.Id, null }, rows.Select(x => x.CarArrival_Id));
            // GetAll throws a plain Exception when the parameter is not a CarArrivalQueryParam and
            // when its Car_Id is 0.
            Assert.Equal("Ти параметров для выборки убытия/прибытия не является CarArrivalQueryParam.",
                Assert.Throws<Exception>(() => dao.GetAll(new BaseQueryParam())).Message);
            Assert.Equal("Отсутствует идентификатор ТС для запроса убития.прибытия.",
                Assert.Throws<Exception>(() => dao.GetAll(new CarArrivalQueryParam { Car_Id = 0 })).Message);
        }
    }
}

/*
 * Stores named parameter templates per inspectorate, keyed in practice by name and note. Reads go
 * through DbSetView, which loads each template's Inspectorate, and the list and existence checks
 * are scoped by Current. Both save methods copy Name, Note and Parameters onto a newly created
 * entity. They also reload the Inspectorate by id from the unit of work rather than attaching the
 * passed object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
    public class SetOfParametersDAO: AbstractDAO<SetOfParameters>
    {
        public SetOfParametersDAO(UnitOfWorkBase context)
            : base(context)
        { }

        protected override IQueryable<SetOfParameters> DbSetView
        {
            get { return DbSet.Include(x => x.Inspectorate); }
        }

        public SetOfParameters GetByNameAndNote(string name, string note)
        {         
           // Loads every template, then filters in memory; First throws when none matches.
           return DbSetView.ToList().First(x => x.Name == name && x.Note == note);
        }

        public IList GetCurrentInspectorateAnd0()
        {
            // Templates of inspectorate code 0 are returned together with the current
            // inspectorate's own.
            return DbSetView.Where(x=>x.Inspectorate.Code == 0 
                                || x.Inspectorate.Code == Current.Inspectorate.Code).ToList();
        }

        /// <summary>
        /// Проверяет существует ли дублирующий шаблон
        /// </summary>
        /// <param name="name">Имя шаблона</param>
        /// <param name="note">Описание</param>
        /// <returns></returns>
        public bool CheckExists(string name, string note)
        {
            // Only the current inspectorate counts: the same name and note elsewhere gives false.
            // One or more matches give true.
            if (DbSetView.Where(x=>x.Name == name && 
                                    x.Note == note && 
                                    x.Inspectorate.Id == Current.Inspectorate_Id).ToList().Count == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Сохраняет конфигурацию параметров
        /// </summary>
        /// <param name="template"></param>
        public void SaveConfiguration(SetOfParameters template)
        {
            SetOfParameters newTemplate = _unitOfWork.DbSet<SetOfParameters>().Create();

            newTemplate.Name = template.Name;
            newTemplate.Note = template.Note;
            newTemplate.Parameters = template.Parameters;
            // Throws if template.Inspectorate is null or its id is not found, before anything is
            // added.
            newTemplate.Inspectorate = _unitOfWork.DbSet<Inspectorate>().First(x => x.Id == template.Inspectorate.Id);

            _unitOfWork.DbSet<SetOfParameters>().Add(newTemplate);
            // The insert is committed here. CheckExists is not called, so duplicates are possible.
            _unitOfWork.SaveChanges();
        }

        /// <summary>
        /// Переписывает конфигурацию параметров
        /// </summary>
        /// <param name="template"></param>
        public void ReSaveConfiguration(SetOfParameters template)
        {
            // The template to replace is matched by name and note within the template's inspectorate;
            // First throws when none exists. Removal and insertion are stored by the single
            // SaveChanges below.
            _unitOfWork.DbSet<SetOfParameters>().Remove(_unitOfWork.DbSet<SetOfParameters>().First(x => x.Name == template.Name &&
                                                                        x.Note == template.Note && x.Inspectorate.Id == template.Inspectorate.Id));

            // Replacement is a new entity rather than the removed row updated in place.
            SetOfParameters newTemplate = _unitOfWork.DbSet<SetOfParameters>().Create();

            newTemplate.Name = template.Name;
            newTemplate.Note = template.Note;
            newTemplate.Parameters = template.Parameters;
            newTemplate.Inspectorate = _unitOfWork.DbSet<Inspectorate>().First(x => x.Id == template.Inspectorate.Id);

            _unitOfWork.DbSet<SetOfParameters>().Add(newTemplate);
            _unitOfWork.SaveChanges();
        }
    }
}

/*
 * Keeps named tree grade models, one of them current, and runs it on a stand when enabled.
 * UserGradeModel reads a text calibration file into per-species sections: a Predictions table of
 * the share of trees in each grade class by DBH, and optional Transitions tables of where a
 * starting grade moves. Tables are filled out to every whole DBH by linear interpolation at load
 * time. On update, trees with grade 0 get grades from Predictions, splitting a record across
 * classes, and at the end of a cycle known grades may change, by a random draw or by proportional
 * splitting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SOLTAZO.CommonModels.Grade
{
    /// <summary>
    ///   A collection of grade models.
    /// </summary>
    public sealed class GradeModels : IEnumerable<GradeModel>
    {
        /// <summary>
        /// Species list passed to each UserGradeModel so the species codes and group names in a
        /// grade file can be resolved.
        /// </summary>
        private readonly TreeSpeciesList SpeciesList;

        /// <summary>
        /// Names are compared ignoring case, so 'Oak' and 'OAK' refer to the same model and loading
        /// one replaces the other.
        /// </summary>
        private readonly Dictionary<string, GradeModel> Models = new Dictionary<string, GradeModel>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Name of the model Update runs; null until a model is loaded, and while null Update does
        /// nothing.
        /// </summary>
        private string current;

        /// <summary>
        ///   Initializes a new instance of the <see cref="GradeModels"/> class.
        /// </summary>
        public GradeModels(TreeSpeciesList species)
        {
            SpeciesList = species;
            // Default: grade transitions become random draws only when the stand has at least 1000
            // matching tree records.
            RandomLimit = 1000;
        }

        /// <summary>
        ///   Gets or sets a value indicating whether the grade model should be called.
        /// </summary>
        [Commandable("Determines whether the current tree grade model will be called by SOLTAZO; Default = false.")]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the number of tree records required
        /// before grade transitions should operate as random events.
        /// </summary>
        [Commandable("Number of tree records required before grade transitions should operate as random events; default = 1000.")]
        public int RandomLimit { get; set; }

        /// <summary>
        ///   Gets the name of the current grade model.
        /// </summary>
        [Commandable("Name of grade model to use for tree grade predictions.")]
        public string Current
        {
            get { return current; }
            // Only names already loaded are accepted; the check ignores case, the value is stored
            // as given, and the later Models[current] lookup also ignores case.
            set
            {
                if (String.IsNullOrWhiteSpace(value))
                {
                    throw new ModelException("GradeModels.Current cannot be set to null or blank.");
                }
                if (!Models.ContainsKey(value))
                {
                    throw new ModelException("GradeModel '{0}' does not exist or has not been loaded.", value);
                }
                current = value;
            }
        }

        /// <summary>
        ///   Loads the specified grade model.
        /// </summary>
        /// <param name="model">The grade model to load.</param>
        /// <exception cref="System.ArgumentException">
        ///   <para><c>model</c> is null.</para>
        ///   <para>--or--</para>
        ///   <para><c>Name</c> is null or emmpty.</para>
        /// </exception>
        public void Load(GradeModel model)
        {
            if (model == null)
            {
                throw new ArgumentException("GradeModel is null.");
            }
            if (String.IsNullOrWhiteSpace(model.Name))
            {
                throw new ArgumentException("GradeModel.Name is null or blank.");
            }

            // A model with the same name replaces the earlier one and becomes current; unlike the
            // file overload, IsEnabled is not changed here.
            if (Models.ContainsKey(model.Name))
            {
                Models.Remove(model.Name);
            }
            Models.Add(model.Name, model);

            current = model.Name;
        }
        [Commandable("Loads a user-defined grade model for use from file. \r\n" +
                       "                       The loaded model is automatically set as the current model.")]
        public void Load([Description("Name of grade model.")]string name,
                        [AbsolutePath, Description("Local path to grade model file (*.grade).")]string gradeFile)
        {
            // The file is read and checked in the constructor, so a bad file throws here before
            // the collection or the current model is changed.
            var model = new UserGradeModel(name, gradeFile, SpeciesList);

            // Both branches store the model, make it current and turn grading on; they differ only
            // in the message posted.
            if (Models.ContainsKey(name))
            {
                Models.Remove(name);
                Models.Add(name, model);
                current = name;
                IsEnabled = true;
                Dispatch.Message("Replaced grade model '{0}'.", name);
                return;
            }

            Models.Add(name, model);
            current = name;
            IsEnabled = true;

            Dispatch.Message("Loaded grade model '{0}'.", name);
        }

        internal int Update(IStand stand)
        {
            // Returns 0 when grading is off or no model has been loaded.
            if (!IsEnabled || current == null)
            {
                return 0;
            }
            var model = Models[current];
            try
            {
                // Counting tree records before and after makes the return value the number of
                // records added, e.g. by splitting one tree across several grades.
                var countBefore = stand.GetTrees().Count();
                model.Update(stand, RandomLimit);
                return stand.GetTrees().Count() - countBefore;
            }
            catch (ModelException)
            {
                // Model errors pass through unchanged; any other exception is wrapped with the
                // model's name.
                throw;
            }
            catch (Exception ex)
            {
                throw new ModelException(
                    "UpdateGrade(stand) method failed for grade model '{0}'.", ex, model.Name);
            }
        }

        public IEnumerator<GradeModel> GetEnumerator()
        {
            // The typed enumerator yields the loaded models themselves.
            return Models.Values.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator walks the dictionary, so it yields key/value pairs rather
            // than the models alone.
            return Models.GetEnumerator();
        }
    }

    #region UserGradeModel
    /// <summary>
    ///   A grade model that uses an ASCII file to specify.
    /// </summary>
    sealed class UserGradeModel : GradeModel
    {
        /// <summary>
        /// Maps each species to its section; filled at the end of Initialize, where a species named
        /// in a later 'Species' section overrides an earlier one.
        /// </summary>
        private Dictionary<TreeSpecies, ClassificationModel> SpeciesModels;
        /// <summary>
        /// Fields are split on tabs or spaces with empty entries dropped, so runs of whitespace act
        /// as one separator.
        /// </summary>
        private static readonly char[] separator = new[] { '\t', ' ' };

        public string File { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserGradeModel"/> class.
        /// </summary>
        public UserGradeModel(string name, string gradeFile, TreeSpeciesList species) : base(name)
        {
            // File is set before Initialize because ParseGradeClasses puts it in its error
            // messages.
            File = gradeFile;
            Initialize(gradeFile, species);
        }
        private void Initialize(string gradeFile, TreeSpeciesList species)
        {
            if (!System.IO.File.Exists(gradeFile))
            {
                throw new ModelException("Grade calibration file does not exist: '{0}'", gradeFile);
            }
            // Lines are trimmed, so indented headers, data lines and comments are still
            // recognised.
            var lines = System.IO
                            .File.ReadAllLines(gradeFile)
                            .Select(x => x.Trim())
                            .ToArray();

            if (lines.Length == 0)
            {
                throw new ModelException("Grade calibration file is empty: '{0}'", gradeFile);
            }

            // now parse the entire .grade file to grade trees according to species, dbh, and class
            ClassificationModel speciesModel = null;
            // speciesModel is the open section that later 'Predictions' and 'Transitions' lines
            // attach to; speciesModels keeps every section in file order.
            var speciesModels = new List<ClassificationModel>();
            for (var i = 0; i < lines.Length; i++)
            {
                var sectionLine = lines[i];

                // Blank lines and lines starting with '#' are comments.
                if (sectionLine.Length == 0 || sectionLine[0] == '#')
                {
                    continue;
                }
                // The keyword is matched as a prefix, ignoring case; species codes or group names
                // follow it.
                if (sectionLine.StartsWith("Species", StringComparison.OrdinalIgnoreCase))
                {
                    var parts = sectionLine
                            .Split(separator, StringSplitOptions.RemoveEmptyEntries)
                            .Skip(1)
                            .ToArray();

                    // A bare 'Species' line applies the section to every species in the list.
                    if (parts.Length == 0)
                    {
                        speciesModel = new ClassificationModel(species); // wildcard
                    }
                    else
                    {
                        try
                        {
                            speciesModel = new ClassificationModel(species.FindAll(parts));
                        }
                        catch (Exception ex)
                        {
                            throw new ModelException(
                                "Failed to parse species. Check line '{0}' in '{1}'", ex, i + 1, gradeFile);
                        }
                    }
                    speciesModels.Add(speciesModel);
                }
                else if (sectionLine.StartsWith("Predictions", StringComparison.OrdinalIgnoreCase))
                {
                    // A Predictions table needs an open species section and may be given only once
                    // per section.
                    if (speciesModel == null)
                    {
                        throw new ModelException("Expected 'Species' before 'Predictions'. Check line '{0}' in '{1}'", i + 1, gradeFile);
                    }
                    if (speciesModel.PredictionModel != null)
                    {
                        throw new ModelException("Duplicate 'Predictions' definition. Check line '{0}' in '{1}'", i + 1, gradeFile);
                    }
                    // The header gives the class IDs in column order; e.g. 'Predictions 1 2 3'
                    // means each data line is a DBH followed by three percentages.
                    var gradeIDs = ParseGradeClasses(i + 1, sectionLine);
                    var predictionModel = new ClassificationPredictionModel(gradeIDs);
                    speciesModel.PredictionModel = predictionModel;

                    var sectionEnded = false;
                    // Data lines are read until one does not begin with a numeric character; the
                    // table is built there, and i is stepped back so the outer loop's increment
                    // lands on that same line.
                    for (; ++i < lines.Length;)
                    {
                        // read classification proportions
                        var line = lines[i];
                        try
                        {
                            if (line.Length == 0 || line[0] == '#')
                            {
                                continue;
                            }
                            if (char.IsNumber(line[0]))
                            {
                                predictionModel.Read(line);
                            }
                            else
                            {
                                predictionModel.Build();
                                sectionEnded = true;
                                i--; // parse this line again as the start of a new section
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new ModelException(
                                "Failed to read 'Prediction' proportions. Check line '{0}' in '{1}'", ex, i + 1, gradeFile);
                        }
                    }
                    // The end of the file was reached inside the table, so it is built here
                    // instead.
                    if (!sectionEnded)
                    {
                        predictionModel.Build();
                    }
                }
                else if (sectionLine.StartsWith("Transitions", StringComparison.OrdinalIgnoreCase))
                {
                    if (speciesModel == null)
                    {
                        throw new ModelException("'Species' need to be declared before 'Transitions'. Check line '{0}' in '{1}'", i + 1, gradeFile);
                    }
                    if (speciesModel.PredictionModel == null)
                    {
                        throw new ModelException("'Predictions' need to be declared before 'Transitions'. Check line '{0}' in '{1}'", i + 1, gradeFile);
                    }
                    // The transitions dictionary is created on the first 'Transitions' section for
                    // a species.
                    if (speciesModel.TransitionModels == null)
                    {
                        speciesModel.TransitionModels = new Dictionary<byte, ClassificationPredictionModel>();
                    }

                    // get the GradeID from the 'Transitions' line
                    var fromGrade = ParseGradeClasses(i + 1, sectionLine);
                    // Exactly one starting grade is allowed, e.g. 'Transitions 2'; it must be one
                    // of the Predictions classes and may appear only once per section.
                    if (fromGrade.Length > 1)
                    {
                        throw new ModelException(
                            "Expected only one class ID following 'Transitions'. Check line '{0}' in '{1}'",
                            i + 1,
                            gradeFile);
                    }
                    if (!speciesModel.PredictionModel.ClassIDs.Contains(fromGrade[0]))
                    {
                        throw new ModelException(
                            "Class ID following 'Transitions' must be declared by 'Predictions'. Check line '{0}' in '{1}'",
                            i + 1,
                            gradeFile);
                    }
                    if (speciesModel.TransitionModels.ContainsKey(fromGrade[0]))
                    {
                        throw new ModelException(
                            "'Transitions' have already been declared for class ID '{0}'. Check line '{1}' in '{2}'",
                            fromGrade[0],
                            i + 1,
                            gradeFile);
                    }
                    // Each transition table has the same columns as the Predictions table, so a
                    // row gives the shares moving from the starting grade into every declared
                    // class, including staying in it.
                    var transitionModel = new ClassificationPredictionModel(speciesModel.PredictionModel.ClassIDs);
                    speciesModel.TransitionModels.Add(fromGrade[0], transitionModel);

                    var sectionEnded = false;
                    for (; ++i < lines.Length;)
                    {
                        var line = lines[i];
                        try
                        {
                            if (line.Length == 0 || line[0] == '#')
                            {
                                continue;
                            }
                            if (char.IsNumber(line[0]))
                            {
                                transitionModel.Read(line);
                            }
                            else
                            {
                                transitionModel.Build();
                                sectionEnded = true;
                                i--; // parse this line again as the start of a new section
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new ModelException(
                                "Failed to read 'Transition' proportions. Check line '{0}' in '{1}'",
                                ex,
                                i + 1,
                                gradeFile);
                        }
                    }
                    if (!sectionEnded)
                    {
                        transitionModel.Build();
                    }
                }
                else
                {
                    // Any other non-comment line is rejected, which also catches data lines
                    // outside a table.
                    throw new ModelException(
                        "Expected 'RandomLimit', 'Species', 'Predictions', or 'Transitions'. Check line '{0}' in '{1}'",
                        i + 1,
                        gradeFile);
                }
            }

            if (speciesModels.Count == 0)
            {
                throw new ModelException(
                       "No species grade models found in grade calibration file '{0}'",
                       gradeFile);
            }

            // check the model; create a dictionary of TreeSpecies to ClassificationModels
            SpeciesModels = new Dictionary<TreeSpecies, ClassificationModel>();
            // Every section must have a Predictions table; each species is then mapped to its
            // section, with later sections replacing earlier mappings.
            foreach (var model in speciesModels)
            {
                if (model.PredictionModel == null || model.PredictionModel.DBHClassificationRatios.Length == 0)
                {
                    throw new ModelException("Missing 'Predictions' in '{0}'", gradeFile);
                }
                foreach (var treeSpecies in model.Species)
                {
                    if (SpeciesModels.ContainsKey(treeSpecies))
                    {
                        SpeciesModels.Remove(treeSpecies);
                    }
                    SpeciesModels.Add(treeSpecies, model);
                }
            }
        }
        private byte[] ParseGradeClasses(int lineNum, string line)
        {
            // The first token is the keyword and is skipped.
            var parts = line.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                throw new ModelException(
                        "Expected one or more class IDs on line '{0}' in '{1}'",
                        lineNum,
                        File);
            }
            // Each remaining token must parse as a byte and be non-zero, giving IDs from 1 to 255;
            // 0 is kept out because Update treats grade 0 as not yet known.
            var gradeClasses = new byte[parts.Length - 1];
            for (var j = 1; j < parts.Length; j++)
            {
                if (!byte.TryParse(parts[j],
                                    out gradeClasses[j - 1]) ||
                                    gradeClasses[j - 1] <= 0) // i.e. == 0
                {
                    throw new ModelException(
                        "Class IDs must be > 0 and <= 255. Check line '{0}' in '{1}'",
                        lineNum,
                        File);
                }
            }
            // Repeated IDs, e.g. 'Predictions 1 2 1', are rejected.
            if (gradeClasses.Length > 1 &&
                gradeClasses.Distinct().Count() < gradeClasses.Length)
            {
                throw new ModelException(
                    "Class IDs must be unique. Check line '{0}' in '{1}'",
                        lineNum,
                        File);
            }
            return gradeClasses;
        }
        protected internal override void Update(IStand stand, int randomLimit)
        {
            // Only trees whose species has a section are graded; ToArray fixes the set, so records
            // that Split adds are not visited again in this call.
            var trees = stand.GetTrees().Where(t => SpeciesModels.ContainsKey(t.Species)).ToArray();

            // At or above the limit each record draws its transition at random; below it, records
            // are split so the stand holds the expected shares.
            var useRandomTransitions = trees.Length >= randomLimit;
            var rand = stand.Model.Random;
            foreach (var t in trees)
            {
                // Grade 0 means not yet known: the Predictions row at this DBH either sets the
                // grade directly or splits the record, one part per class with a non-zero share.
                if (t.Grade == 0)
                {
                    // grade is not known, so apply classification proportions
                    var model = SpeciesModels[t.Species].PredictionModel.Predict(t.DBH);
                    if (model.Count == 1)
                    {
                        t.Grade = model.Classifications[0];
                    }
                    else
                    {
                        var splitTrees = t.Split(model.Ratios);
                        for (var i = 0; i < model.Classifications.Length; i++)
                        {
                            splitTrees[i].Grade = model.Classifications[i];
                        }
                    }
                    continue;
                }

                // Known grades change only at the end stage of a cycle and only when a transition
                // table exists for the current grade.
                if (stand.Cycle.Stage == CycleStage.End)
                {
                    // grade is known, but if the species has a transition model, then check for changes
                    var speciesModel = SpeciesModels[t.Species];
                    if (speciesModel.TransitionModels != null && speciesModel.TransitionModels.ContainsKey(t.Grade))
                    {
                        // the tree grade is known, and the species model has transitions defined
                        if (useRandomTransitions)
                        {
                            // use random transition
                            var model = speciesModel.TransitionModels[t.Grade].Predict(t.DBH);
                            // Null means the draw kept the current grade; otherwise the record is
                            // assigned or split among the returned classes, which leave out the
                            // current grade when it is still listed at this DBH.
                            model = model.GetPeriodicTransition(t.Grade, stand.Cycle, rand);
                            if (model != null)
                            {
                                if (model.Count == 1)
                                {
                                    t.Grade = model.Classifications[0];
                                }
                                else
                                {
                                    var splitTrees = t.Split(model.Ratios);
                                    for (var i = 0; i < model.Classifications.Length; i++)
                                    {
                                        splitTrees[i].Grade = model.Classifications[i];
                                    }
                                }
                            }
                        }
                        else
                        {
                            // can use deterministic transition for a minium ratio of trees,
                            // or if tree grades are all marked as known
                            var model = speciesModel.TransitionModels[t.Grade].Predict(t.DBH);
                            // A single class with a non-zero share is assigned directly, without
                            // scaling to the cycle length.
                            if (model.Count == 1)
                            {
                                t.Grade = model.Classifications[0];
                            }
                            else
                            {
                                // The one-year shares are scaled to the cycle length before
                                // splitting.
                                model = model.GetPeriodicTransition(t.Grade, stand.Cycle);

                                // using random draws, all trees will have grades, but proportionate to
                                // the specified ratios.
                                var splitTrees = t.Split(model.Ratios);
                                for (var i = 0; i < model.Classifications.Length; i++)
                                {
                                    splitTrees[i].Grade = model.Classifications[i];
                                }
                            }
                        }
                    }
                }
            }
        }
        #region ClassificationModel
        /// <summary>
        /// One 'Species' section: the species it covers, its Predictions table and its optional
        /// transition tables keyed by starting grade.
        /// </summary>
        private sealed class ClassificationModel
        {
            public ClassificationModel(IEnumerable<TreeSpecies> species)
            {
                Species = species.ToList();
            }

            public List<TreeSpecies> Species { get; private set; }

            /// <summary>
            /// Gets the model used to create a prediction model, which predicts
            /// proportions of trees per grade at a given DBH.
            /// </summary>
            public ClassificationPredictionModel PredictionModel { get; internal set; }

            /// <summary>
            /// Gets a dictionary of DBH-Class ID transition models.
            /// </summary>
            public Dictionary<byte, ClassificationPredictionModel> TransitionModels { get; internal set; }

        }
        /// <summary>
        /// Class IDs paired with their shares at one DBH; Count follows Classifications, which
        /// RemoveZeroRatios may shorten.
        /// </summary>
        private sealed class ClassificationsRatios
        {
            public byte[] Classifications;
            public double[] Ratios;

            public ClassificationsRatios(byte[] classIDs)
            {
                Classifications = classIDs;
            }

            public int Count { get { return Classifications.Length; } }

            /// <summary>
            /// Drops classes whose share is zero, keeping order; e.g. classes {1,2,3} with shares
            /// {0.6,0,0.4} become {1,3} with {0.6,0.4}. New arrays are assigned rather than edited,
            /// so arrays shared with the source table stay unchanged.
            /// </summary>
            internal void RemoveZeroRatios()
            {
                if (Ratios.Min() > 0)
                {
                    return;
                }

                // there should not be many command here, except perhaps when defining transitions
                var nonZero = new List<KeyValuePair<byte, double>>();
                for (var i = 0; i < Classifications.Length; i++)
                {
                    if (Ratios[i] > 0)
                    {
                        nonZero.Add(new KeyValuePair<byte, double>(Classifications[i], Ratios[i]));
                    }
                }
                Classifications = nonZero.Select(x => x.Key).ToArray();
                Ratios = nonZero.Select(x => x.Value).ToArray();
            }

            /// <summary>
            /// Deterministic form: returns the same object for a single class, a one-year cycle, or
            /// when classID is not listed.
            /// </summary>
            internal ClassificationsRatios GetPeriodicTransition(byte classID, Cycle cycle)
            {
                if (Count == 1)
                {
                    return this;
                }
                if (cycle.Years == 1)
                {
                    return this;
                }

                var idx = -1;
                for (var i = 0; i < Count; i++)
                {
                    if (Classifications[i] == classID)
                    {
                        idx = i;
                        break;
                    }
                }
                if (idx == -1)
                {
                    // the parent grade was not found -- no transitions available
                    return this;
                }

                // r is the one-year chance of leaving the current grade; the staying share becomes
                // periodicRate and the other shares split the rest in proportion to their one-year
                // shares. E.g. shares {0.8,0.15,0.05} with current grade 1 give r = 0.2; if
                // GetPeriodicRate returned 0.5, the new shares are {0.5, 0.375, 0.125}.
                var r = 1 - Ratios[idx];                            // current probabilty, i.e. (1-CurrentLikelihood)
                var periodicRate = 1 - cycle.GetPeriodicRate(r);    // periodic changes in probability

                // next, calculte the relative change to the other probabilities at this DBH
                var newRatios = new double[Count];
                for (var i = 0; i < Count; i++)
                {
                    if (i == idx)
                    {
                        newRatios[i] = periodicRate;
                        continue;
                    }
                    newRatios[i] = (1 - periodicRate) * (Ratios[i] / r);
                }
                return new ClassificationsRatios(Classifications) { Ratios = newRatios };
            }

            /// <summary>
            /// Random form: returns this when classID is not listed, null when the record keeps its
            /// grade, or else the other classes with their shares rescaled to sum to 1.
            /// </summary>
            internal ClassificationsRatios GetPeriodicTransition(byte classID, Cycle cycle, Random rand)
            {
                // find the index of the current transition
                var idx = -1;
                for (var i = 0; i < Count; i++)
                {
                    if (Classifications[i] == classID)
                    {
                        idx = i;
                        break;
                    }
                }
                if (idx == -1)
                {
                    // the parent grade was not found -- no transitions available
                    return this;
                }
                if (Count == 1)
                {
                    // there is only one transition, i.e. no change in grade
                    return null;
                }

                // there are two or more transitions
                var ratio = cycle.Years == 1 ? 1 - Ratios[idx] : cycle.GetPeriodicRate(1 - Ratios[idx]);
                // ratio is the chance of leaving the current grade over the cycle, taken straight
                // from the table for a one-year cycle; the grade changes when the draw is at most
                // ratio. E.g. a staying share of 0.8 over one year gives ratio 0.2, so draws up to
                // 0.2 lead to a change.
                if (ratio < rand.NextDouble())
                {
                    // keep the current grade
                    return null;
                }

                // else, determine a periodic transition
                var newClasses = new byte[Count - 1];
                var newRatios = new double[Count - 1];
                // skipped shifts the entries after the current grade down one slot so the new
                // arrays have no gap.
                var skipped = 0;
                for (var i = 0; i < Count; i++)
                {
                    if (i == idx)
                    {
                        skipped++;
                        continue;
                    }
                    newClasses[i - skipped] = Classifications[i];
                    newRatios[i - skipped] = Ratios[i];
                }
                // The remaining shares are rescaled to sum to 1; e.g. {0.15, 0.05} become {0.75,
                // 0.25}.
                var total = newRatios.Sum();
                for (var i = 0; i < newRatios.Length; i++)
                {
                    newRatios[i] /= total;
                }
                return new ClassificationsRatios(newClasses)
                {
                    Ratios = newRatios
                };
            }
        }
        private sealed class ClassificationPredictionModel
        {
            /// <summary>
            /// Class IDs from the section header; each data line must give one share per ID, in
            /// this order.
            /// </summary>
            public byte[] ClassIDs { get; private set; }

            /// <summary>
            /// Rows as read, keyed by whole DBH; sorted, so First and Last give the smallest and
            /// largest DBH.
            /// </summary>
            private SortedDictionary<int, double[]> dbhRatios = new SortedDictionary<int, double[]>();
            public ClassificationPredictionModel(byte[] classIDs)
            {
                ClassIDs = classIDs;
            }
            /// <summary>
            /// Filled by Build with one entry per whole DBH from 0 to the largest DBH read.
            /// </summary>
            internal ClassificationsRatios[] DBHClassificationRatios { get; private set; }

            internal void Read(string line)
            {
                var parts = line.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                // A row is a DBH followed by one percentage per class, e.g. '10 60 30 10' for
                // three classes.
                if (parts.Length != 1 + ClassIDs.Length)
                {
                    throw new ModelException(
                        "Expected a DBH value followed by '{0}' classification proportions.",
                        ClassIDs.Length);
                }

                // get the dbh
                int dbh;
                // DBH must be a whole number from 0 to 100 and appear once per table.
                if (!int.TryParse(parts[0], out dbh) || dbh < 0 || dbh > 100)
                {
                    throw new ModelException(
                        "Expected an integer DBH value >= 0 and <= 100.",
                        ClassIDs.Length);
                }

                if (dbhRatios.ContainsKey(dbh))
                {
                    throw new ModelException(
                        "DBH '{0}' stated more than once when defining 'Predictions' or 'Transitions'",
                        dbh);
                }

                // get the proportions
                var ratios = new double[ClassIDs.Length];
                // The row is stored before its percentages are parsed; the array is filled in
                // place below.
                dbhRatios.Add(dbh, ratios);

                var allproportions = 0.0;
                for (var j = 0; j < ratios.Length; j++)
                {
                    if (!double.TryParse(parts[j + 1], out ratios[j]))
                    {
                        throw new ModelException(
                            "Failed to parse proportion '{0}' for grade code '{1}' and for DBH '{2}'.",
                            parts[j + 1],
                            ClassIDs[j],
                            dbh);
                    }
                    // Each value is a percentage from 0 to 100 and is converted to a fraction.
                    if (ratios[j] < 0 || ratios[j] > 100)
                    {
                        throw new ModelException(
                            "Classification proportions must be b/w 0% and 100% for DBH '{0}'.",
                            dbh);
                    }
                    // convert to 0..1
                    ratios[j] *= 0.01;
                    allproportions += ratios[j];
                }

                // check to see that the proportions are approximately to 1; if not, replace the values with ajusted ratios
                if (Math.Abs(allproportions - 1) > 0.1)
                {
                    // The tolerance is applied to the fractions, so row totals from 0.9 to 1.1 are
                    // accepted.
                    throw new ModelException(
                            "Classification proportions must sum to within +/- 0.1% of 100% for DBH '{0}'; currently total = '{1}'.",
                            dbh,
                            allproportions * 100);
                }

                // adjust any small artefacts/rounding issues, so that the ratios sum precisely to 1
                for (var j = 0; j < ratios.Length; j++)
                {
                    // Dividing by the total makes the row sum to 1; e.g. 60, 30 and 9 sum to 0.99
                    // and become about 0.606, 0.303 and 0.091.
                    ratios[j] /= allproportions;
                }
            }

            internal void Build()
            {
                // An empty table cannot be built.
                if (dbhRatios.Count == 0)
                {
                    throw new ModelException(
                            "Missing classification proportions in 'Predictions' or 'Transitions'.");
                }
                var x = dbhRatios.Max(p => p.Key);
                // The index is the whole DBH; e.g. rows at 10 and 30 give 31 entries, 0 to 30.
                DBHClassificationRatios = new ClassificationsRatios[x + 1];

                // now fill out the undefined ages using linear interpolation
                for (var i = 0; i < DBHClassificationRatios.Length; i++)
                {
                    DBHClassificationRatios[i] = Interpolate(dbhRatios, i);
                }
            }

            public ClassificationsRatios Predict(double dbh)
            {
                // DBH is rounded to a whole number and capped at the last entry; e.g. with a table
                // ending at 30, 12.6 reads index 13 and 45.3 reads index 30.
                var ix = (int)Math.Min(Math.Round(dbh, 0), DBHClassificationRatios.Length - 1);
                return DBHClassificationRatios[ix];
            }

            private ClassificationsRatios Interpolate(SortedDictionary<int, double[]> dbhRatios, int dbh)
            {
                var cr = new ClassificationsRatios(ClassIDs);
                // Below the smallest DBH read the first row is reused, above the largest the last
                // row, and rows read exactly are used as they are.
                if (dbh <= dbhRatios.Min(k => k.Key))
                {
                    cr.Ratios = dbhRatios.First().Value;
                }
                else if (dbh >= dbhRatios.Max(k => k.Key))
                {
                    cr.Ratios = dbhRatios.Last().Value;
                }
                else if (dbhRatios.ContainsKey(dbh))
                {
                    cr.Ratios = dbhRatios[dbh];
                }
                else
                {
                    // the dbh falls between defined values; need to interpolate the proportions
                    cr.Ratios = new double[ClassIDs.Length];
                    // Otherwise the nearest rows below and above are blended linearly per class;
                    // e.g. at DBH 20, between {0.6,0.4} at 10 and {0.2,0.8} at 30, the shares are
                    // {0.4,0.6}.
                    var dbh1 = dbhRatios.Keys.Where(k => k < dbh).Max();
                    var dbh2 = dbhRatios.Keys.Where(k => k > dbh).Min();
                    var ratios1 = dbhRatios[dbh1];
                    var ratios2 = dbhRatios[dbh2];

                    // now interpolate for each component ratio
                    for (var i = 0; i < cr.Count; i++)
                    {
                        cr.Ratios[i] = Interpolate(dbh, dbh1, ratios1[i], dbh2, ratios2[i]);
                    }
                }
                // Zero shares are dropped, so Predict results list only classes that can occur.
                cr.RemoveZeroRatios();
                return cr;
            }
            /// <summary>
            /// Interpolates the specified value.
            /// </summary>
            /// <param name="x">The value to be interpolated.</param>
            /// <param name="x1">The start micropost.</param>
            /// <param name="y1">The y1 proportion = value at <c>x1</c>.</param>
            /// <param name="x2">The end micropost.</param>
            /// <param name="y2">The y2 proportion = value at <c>x2</c>.</param>
            /// <returns>The interpolated proportion at <c>x</c>.</returns>
            private static double Interpolate(double x, double x1, double y1, double x2, double y2)
            {
                // Straight line through (x1,y1) and (x2,y2) evaluated at x; the caller passes x1 <
                // x < x2, so the slope never divides by zero.
                var slope = (y2 - y1) / (x2 - x1);
                var intercept = y1 - (x1 * slope);
                return (x * slope) + intercept;
            }
        }
        #endregion
    }
    #endregion UserGradeModel
}

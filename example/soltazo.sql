-- The example database: three stands and their trees, for the Acadian and the Newfoundland variants.
-- Columns that a variant does not read are left alone by it (BGI and ClimateIndex serve both, SiteIndex Newfoundland).
DROP TABLE IF EXISTS SOLTAZO_STANDLIST;
DROP TABLE IF EXISTS SOLTAZO_TREELIST;

CREATE TABLE SOLTAZO_STANDLIST (SurveyID TEXT, SurveyYear INTEGER, SurveyAge INTEGER, Plots INTEGER, BGI REAL, ClimateIndex REAL, SiteIndex REAL);
INSERT INTO SOLTAZO_STANDLIST VALUES
  ('S1', 2020, 45, 1, 3500, 13.5, 12),
  ('S2', 2020, 60, 1, 3200, 12.0, 14),
  ('S3', 2020, 30, 1, 3800, 14.0, 10);

CREATE TABLE SOLTAZO_TREELIST (SurveyID TEXT, TreeID INTEGER, Species TEXT, DBH REAL, HT REAL, CR REAL, Stems REAL);
INSERT INTO SOLTAZO_TREELIST VALUES
  ('S1', 1, 'BF', 14.2, 11.5, 55, 300),
  ('S1', 2, 'BF', 18.9, 14.0, 45, 200),
  ('S1', 3, 'BS', 16.1, 13.2, 40, 150),
  ('S1', 4, 'WB', 20.4, 15.8, 50, 100),
  ('S1', 5, 'RM', 12.3, 10.1, 60, 120),
  ('S2', 6, 'WS', 24.5, 18.3, 45, 150),
  ('S2', 7, 'BF', 16.8, 13.0, 50, 250),
  ('S2', 8, 'YB', 28.0, 19.5, 55, 80),
  ('S2', 9, 'RM', 19.6, 15.2, 50, 100),
  ('S3', 10, 'BS', 10.2, 8.4, 60, 600),
  ('S3', 11, 'BF', 11.5, 9.1, 65, 400),
  ('S3', 12, 'WB', 13.0, 11.0, 55, 150);

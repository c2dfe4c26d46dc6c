-- Sample rows for the example (README): airport XMPL with runway 09/27, taxiway A and its
-- connectors, and two gates with their parking spots.
INSERT INTO Airports (Id, Name, ICAO_Code, Elevation, magVar, Position_Latitude, Position_Longitude) VALUES (1, 'Example Field', 'XMPL', 100, 0, 40.0, -75.0);
INSERT INTO Runways (Name, Airport_Id, Airport_ICAO, Heading, Length, Width, Position_Latitude, Position_Longitude, AllowedUsage) VALUES
  ('09', 1, 'XMPL', 90, 5600, 150, 40.0, -75.01, 3), ('27', 1, 'XMPL', 270, 5600, 150, 40.0, -74.99, 3);
-- Taxi points: runway ends and middle (1-3), taxiway A (4-6), parking spots (7-8).
INSERT INTO TaxiPoints (Id, type, Position_Latitude, Position_Longitude, Name, Airport_Id) VALUES
  (1, 1, 40.0, -75.01, 'R1', 1), (2, 1, 40.0, -75.0, 'R2', 1), (3, 1, 40.0, -74.99, 'R3', 1),
  (4, 2, 40.002, -75.008, 'A1', 1), (5, 1, 40.002, -75.0, 'A2', 1), (6, 2, 40.002, -74.992, 'A3', 1),
  (7, 5, 40.0035, -75.003, 'P1', 1), (8, 5, 40.0035, -74.997, 'P2', 1);
-- Paths (type 2 runway, 1 taxi), each joining two points.
INSERT INTO TaxiPaths (Id, type, SurfaceType, Width, Name, Airport_Id) VALUES
  (1, 2, 1, 150, '09/27', 1), (2, 2, 1, 150, '09/27', 1),
  (3, 1, 1, 50, 'A', 1), (4, 1, 1, 50, 'A', 1),
  (5, 1, 1, 50, 'B', 1), (6, 1, 1, 50, 'C', 1), (7, 1, 1, 50, 'D', 1),
  (8, 1, 1, 50, 'P', 1), (9, 1, 1, 50, 'P', 1);
INSERT INTO TaxiPathTaxiPoint (TaxiPaths_Id, TaxiPoints_Id) VALUES
  (1, 1), (1, 2), (2, 2), (2, 3), (3, 4), (3, 5), (4, 5), (4, 6),
  (5, 1), (5, 4), (6, 2), (6, 5), (7, 3), (7, 6), (8, 5), (8, 7), (9, 5), (9, 8);
INSERT INTO Gates (Name, type, Airport_Id, Position_Latitude, Position_Longitude, Heading, Airlines) VALUES
  ('G1', 9, 1, 40.0037, -75.003, 180, 'AAL'), ('G2', 9, 1, 40.0037, -74.997, 180, 'UAL');
